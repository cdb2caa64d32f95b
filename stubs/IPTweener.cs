// Stand-in for IPTweener, the popup animation component: a plain one that animates nothing.
using UnityEngine;

public enum TweenGroup { Default, Show, Hide }

public class IPTweener : MonoBehaviour
{
    public void PlayTween(TweenGroup group) { }
}
