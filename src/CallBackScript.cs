using DG.Tweening;
using UnityEngine;

/// <summary>
/// Small effect object: Tween floats a pooled text up and hides it again; RemoveWithFade fades
/// its sprite and destroys it.
/// </summary>
public class CallBackScript : MonoBehaviour
{
    private const float FloatHeight = 1f;
    private const float FloatTime = 1f;

    public void Tween(string text)
    {
        gameObject.SetActive(true);
        GetComponentInChildren<TextMesh>().text = text;
        transform.DOMoveY(transform.position.y + FloatHeight, FloatTime).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void RemoveWithFade(float alpha, float time)
    {
        GetComponentInChildren<SpriteRenderer>().DOFade(alpha, time).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
