/*
 * Holds the on-screen widgets and the paused flag, and switches them. Icons switch in pairs so one
 * of each pair is active, windows toggle by name under windows, and a plant error shows for
 * brErrorTime seconds before clearing. Each Pause Game press flips the flag and the PauseMenu
 * window together. PickColor copies a swatch colour into the preview and then calls Building,
 * which Start must have looked up first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUIs : MonoBehaviour
{
	public bool gamePaused;

	// Widgets
	public Toggle randColor;
	public Image colorPrev;
	public Text brErrorText;
	public GameObject manualBuildIcon;
	public GameObject autoBuildIcon;
	public GameObject defaultShiftIcon;
	public GameObject fullShiftIcon;

	// Parent of the windows (PauseMenu, PaintSelector)
	public GameObject windows;

	// Plant error messages, by CheckBrGrid's result
	private readonly string[] brErrors = { "", "Blocked by another brick", "Nothing to connect to" };
	private const float brErrorTime = 2f;

	private Building Building;

	private void Start()
	{
		Building = GetComponent<Building>();
	}

	private void Update()
	{
		if(Input.GetButtonDown("Pause Game"))
		{
			gamePaused = !gamePaused;
			ToggleWindow("PauseMenu");
		}
	}

	public void ToggleWindow(string windowName)
	{
		var window = windows.transform.Find(windowName).gameObject;
		window.SetActive(!window.activeSelf);
	}

	public void SetBuildModeIcon(bool manual)
	{
		manualBuildIcon.SetActive(manual);
		autoBuildIcon.SetActive(!manual);
	}

	public void SetShiftIcon(bool fullShift)
	{
		defaultShiftIcon.SetActive(!fullShift);
		fullShiftIcon.SetActive(fullShift);
	}

	public IEnumerator SetBrError(int code)
	{
		// The code indexes brErrors, so only 0, 1 or 2 are valid; 0 shows no message.
		brErrorText.text = brErrors[code];
		yield return new WaitForSeconds(brErrorTime);
		brErrorText.text = "";
	}

	// Called by a colour swatch in the PaintSelector window.
	public void PickColor(Image swatch)
	{
		colorPrev.color = swatch.color;
		Building.UpdateBrColor();
	}
}
