/*
 * Shows one on/off UI option whose cross is visible when the option is off, and colours its
 * highlight and cross by selection and option state.
 */
using UnityEngine;

public class GlitchUIController : MonoBehaviour {

	public GameObject GlitchItem;
	public GameObject CrossItem;
	public GameObject GlitchQuad;
	public MeshRenderer Highlight, Cross1, Cross2;
	public Material Selected, Disabled, Wall;
	private Material Red, Green;
	public float shake = 0.1f;
	private Vector3 startPos;
	private float timeCounter = 0;
	private bool optionOn;

	void Start() {
		
	}

	void Update() {
		
	}

	public void SetupGlitchItem(bool optionOn) {
		this.optionOn = optionOn;
		if(this.optionOn) {
			CrossItem.SetActive(false);
		} else {
			CrossItem.SetActive(true);
		}
	}

	/// <summary>
	/// Reads the flag stored by SetupGlitchItem, so that must run first. Selected with the option
	/// on gives a green highlight and a disabled cross; selected with it off turns all three red;
	/// deselected disables all three.
	/// </summary>
	public void SelectItem(bool selected) {
		// Red and Green are fetched once on first use; both are set together, so checking Red
		// covers Green.
		if(Red == null) {
			Red = GlobalVariables.GetColourMaterial(false, true, false, false, false);
			Green = GlobalVariables.GetColourMaterial(false, false, true, false, false);
		}
		if(selected) {
			if(optionOn) {
				Highlight.material = Green;
				Cross1.material = Disabled;
				Cross2.material = Disabled;
			} else {
				Highlight.material = Red;
				Cross1.material = Red;
				Cross2.material = Red;
			}
		} else {
			Highlight.material = Disabled;
			Cross1.material = Disabled;
			Cross2.material = Disabled;
		}
	}
}
