/*
 * Adds nothing to TouchableBehavior; every member is inherited unchanged.
 */
using UnityEngine;

public class FlexTouchBehavior : TouchableBehavior
{
}
