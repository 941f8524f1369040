using UnityEngine;

/// <summary>
/// Holds the objects and animator for the evolution animation.
/// </summary>
public class RemodelEvolutionAnimMng : MonoBehaviour
{
    public RemodelMain m_remodelMain;
    public RemodelData m_remodelData;

    public GameObject m_animObj;
    public GameObject[] m_cardObjA;
    public GameObject[] m_cardObjB;

    public Animator m_cardAnim;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Hides the animation object until an evolution plays.
    /// </summary>
    public void Init()
    {
        m_animObj.SetActive(false);
    }
}
