/*
 * Shows a hint sign once the mission's current zone index reaches EnableOnId, and removes it once
 * the index passes DisableOnClearedId. The tint fades in or out through a coroutine, and isFading
 * keeps Update from starting a second fade while one runs.
 */
using UnityEngine;
using System.Collections;

public class HintPointControl : MonoBehaviour
{
    public enum HintTypes
    {
        Straight = 0,
        HardLeft = 1,
        HardRight = 2,
        WideLeft = 3,
        WideRight = 4,
    }

    public HintTypes Type;
    public int EnableOnId;
    public int DisableOnClearedId = 20;

    bool visible;
    bool isFading;
    GamePlayControl gpc;

    void Start()
    {
        gpc = FindObjectOfType<GamePlayControl>();
        renderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));
        renderer.enabled = false;
    }

    void Update()
    {
        if (gpc.zoneCurrentId >= EnableOnId && !visible && !isFading)
        {
            StartCoroutine(fade(false));
            renderer.enabled = true;
        }

        if (gpc.zoneCurrentId > DisableOnClearedId && visible && !isFading)
        {
            StartCoroutine(fade(true));
        }
    }

    IEnumerator fade(bool remove)
    {
        isFading = true;
        float lerp = 0f;

        // lerp grows by 3 per second up to 1.1, so a fade lasts about 0.37 s; Color.Lerp clamps
        // values past 1.
        while (lerp < 1.1f)
        {
            lerp += Time.deltaTime * 3f;

            if (remove)
            {
                renderer.material.SetColor("_TintColor", Color.Lerp(new Color(0.816f, 0.698f, 0.373f, 0.01f), new Color(0.5f, 0.5f, 0.5f, 0f), lerp));
            }
            else
            {
                renderer.material.SetColor("_TintColor", Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0f), new Color(0.816f, 0.698f, 0.373f, 0.01f), lerp));
            }

            yield return new WaitForEndOfFrame();
        }

        // visible changes only when a fade finishes, and a fade-out destroys the hint.
        if (remove)
        {
            Destroy(gameObject);
        }

        isFading = false;
        visible = !remove;
    }

    void OnDrawGizmosSelected()
    {
        // Selecting the object in the editor renames it to show its ids and hint type.
        name = EnableOnId + "/" + DisableOnClearedId + "_hint_" + Type.ToString();
    }
}
