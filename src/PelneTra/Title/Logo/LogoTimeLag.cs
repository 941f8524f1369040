/*
 * Hides the logo each time this object is enabled, then a coroutine shows it again half a second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogoTimeLag : MonoBehaviour
{
    [SerializeField] private GameObject _Logo;

    private void OnEnable()
    {
        _Logo.SetActive(false);
        StartCoroutine(StartCor());
    }

    private IEnumerator StartCor()
    {
        yield return new WaitForSeconds(0.5f);
        _Logo.SetActive(true);
    }
}
