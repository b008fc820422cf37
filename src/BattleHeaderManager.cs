/*
 * Battle header; SetValue refreshes every registered LblHeaderSoulstone label.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleHeaderManager : MonoBehaviour
{
	public Text LblFloor;
	
	public void SetValue( int Floor, int score )
	{
		LblHeaderSoulstone.SetValues();
	}
}
