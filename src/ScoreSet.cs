/*
 * Plain data record of a user ID, key, numeric score, search text and body.
 */
using UnityEngine;


public class ScoreSet
{
	public string uid;
	public string key;
	public double score;
	public string search;
	public string body;
}
