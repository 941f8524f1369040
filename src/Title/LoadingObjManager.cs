/*
 * Only holds one GameObject reference; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingObjManager : MonoBehaviour
{
	public GameObject sd_01b;

	private void Start()
	{
	}

	private void Update()
	{
	}

}
