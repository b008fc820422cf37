/*
 * Registers this component with the EscKeyManager singleton while it is enabled, and removes it on
 * disable or destroy. DoAction fires the configured Message on its own GameObject.
 */
using UnityEngine;

public class EscKeyChild : MonoBehaviour {

	public string Message;

	void OnEnable()
	{
		if( Singleton<EscKeyManager>.Instance != null )
		{
			Singleton<EscKeyManager>.Instance.AddChildren(this);
		}
	}

	void OnDisable()
	{
		if( Singleton<EscKeyManager>.Instance != null )
		{
			Singleton<EscKeyManager>.Instance.RemoveChildren(this);
		}
	}

	void OnDestroy()
	{
		if( Singleton<EscKeyManager>.Instance != null )
		{
			Singleton<EscKeyManager>.Instance.RemoveChildren(this);
		}
	}

	public void DoAction()
	{
		// SendMessage calls the method named by Message on every MonoBehaviour of this GameObject.
		this.gameObject.SendMessage(Message);
	}
}
