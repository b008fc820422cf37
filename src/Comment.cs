/*
 * Stores multiline Body text, and the component destroys itself when enabled.
 */
using UnityEngine;

public class Comment : MonoBehaviour {
    [Multiline]
    public string Body;
    void OnEnable()
    {
        Destroy(this);
    }
}
