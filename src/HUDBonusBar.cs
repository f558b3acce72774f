/*
 * A floating "+ value" label that is placed over a world point, then drifts up 64 units over one
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDBonusBar : MonoBehaviour
{
	#region Fields

	protected Text TextValue;
	
	#endregion

	#region Properties

	#endregion

	#region Processor

    private void Awake()
    {
        TextValue = GetComponentInChildren<Text>();
    }
    // Use this for initialization
	public void Start () 
    {
        Vector3 endPos = this.transform.position + Vector3.up * 64.0f;
        TweenPosition tween = TweenPosition.Begin(this.gameObject, 1.0F, endPos, true);
        // The tween starts from the position the label has when Start runs, so a SetPosition call
        // made before Start sets the start point.
        tween.from = this.transform.position;
	}

    public void SetPosition(Vector3 newPos)
    {
        this.transform.position = Camera.main.WorldToScreenPoint(newPos);
    }

    public void SetValue(int newValue)
    {
        TextValue.text = "+ " + newValue;
    }

    #endregion
}
