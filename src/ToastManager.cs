/*
 * Shows queued toast messages one at a time in a single panel. AddBody queues the text and opens
 * the panel at once if no toast is being timed. Each message shown sets a 3.5 second timer. When
 * the timer runs out, or on any left mouse click, OpenDialog moves on to the next queued message,
 * or hides the panel when the queue is empty. The queue and the timer are static, so messages can
 * be added before or without touching the instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

//=========================================================
// ToastManager
//=========================================================
public class ToastManager : Singleton<ToastManager>
{
	public GameObject GOPanel;
	public Text LblBody;

    public static StringSet BodyStock = new StringSet();

    /// <summary>
    /// Seconds left for the toast on screen. -1 means none is being timed, and any value of 0 or
    /// less lets AddBody open the panel straight away.
    /// </summary>
    private static float AutoClose = -1f;

    //=========================================================
    // Update
    //=========================================================
    void Update()
    {
        // A left click anywhere on screen skips to the next message, even while the timer still
        // runs.
        if (Input.GetMouseButtonDown(0))
        {
            CloseDialog();
        }

        if (AutoClose > 0f)
        {
            AutoClose -= Time.deltaTime;
            if (AutoClose <= 0f)
            {
                // The timer is cleared first. OpenDialog then sets it to 3.5 again if more
                // messages wait, or leaves it at -1.
                AutoClose = -1f;
                OpenDialog();
            }
        }
    }

    //=========================================================
    // AddBody
    //=========================================================
	public static void AddBody (string body)
	{
        BodyStock.Add(body);
        if (AutoClose <= 0f)
        {
            OpenDialog();
        }
	}

    //=========================================================
    // OpenDialog
    //=========================================================
    public static void OpenDialog()
    {
        // With messages waiting, the first is shown and removed, and the timer restarts. With
        // none, the panel is hidden and the timer is cleared.
        if (BodyStock.Count > 0)
        {
            Instance.GOPanel.SetActive(true);
            Instance.LblBody.text = BodyStock.FirstOrDefault();
            BodyStock.RemoveAt(0);
            AutoClose = 3.5f;
        }
        else
        {
            Instance.GOPanel.SetActive(false);
            AutoClose = -1f;
        }
    }

    //=========================================================
    // CloseDialog
    //=========================================================
	public void CloseDialog ()
	{
        OpenDialog();
	}
}
