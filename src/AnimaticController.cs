/*
 * Shows the animatic images one at a time, two seconds apart, and earlier images are not hidden
 * again. After the last image it loads the first level scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AnimaticController : MonoBehaviour
{
    public Image[] animatic;

    private void Start()
    {
        StartCoroutine(PlayAnimatic());
    }

    IEnumerator PlayAnimatic()
    {
        for (int i = 0; i < animatic.Length; i++)
        {
            animatic[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(2f);
        }
        SceneManager.LoadScene("Level_1_Weldenix");
    }
}
