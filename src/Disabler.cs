/*
 * DoAction sets Target active or inactive according to Flg.
 */
using UnityEngine;

public class Disabler : MonoBehaviour
{
    public GameObject Target;
    public bool Flg;

    public void DoAction()
    {
        Target.SetActive(Flg);
    }
}
