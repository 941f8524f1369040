/*
 * Every half second, asks an Android Java class for a used-memory figure and writes it, divided by
 * 1024 and suffixed with "MB", to a UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemoryDisplay : MonoBehaviour
{
    [SerializeField]
    private Text memoryText;

    private float m_Timer = 0;
    private float UPDATE_TIME = 0.5f;

    void Start()
    {

    }

    void Update()
    {
        m_Timer += Time.deltaTime;
        if (m_Timer >= UPDATE_TIME)
        {
            MemoryOnBoard();
            m_Timer = 0;

        }
    }

    public void MemoryOnBoard()
    {
        float memory = 0;

        using (AndroidJavaClass javaClass = new AndroidJavaClass("com.solvarel.memorychecker.Main"))
        {
            // The returned long is stored as a float before the division, so the text can show a
            // fractional value.
            memory = javaClass.CallStatic<long>("getUsedMemorySize");
        }

        memoryText.text = (memory / 1024) + "MB";
    }
}
