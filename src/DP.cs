/*
 * Adds nothing to DeployManager; every member is inherited unchanged.
 */
using UnityEngine;

public class DP : DeployManager
{
}
