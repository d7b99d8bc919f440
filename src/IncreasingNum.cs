using UnityEngine;

/// <summary>
/// A number label that counts up or down to a new value, shown with thousands separators.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class IncreasingNum : MonoBehaviour {
	public float duration = 0.5f;
	
	private UILabel label;
	private float shown;
	private float from;
	private int target;
	private float elapsed;
	
	public void SetInitNum(int num)
	{
		target = num;
		shown = num;
		elapsed = duration;
		Show();
	}
	
	public void SetNum(int num)
	{
		from = shown;
		target = num;
		elapsed = 0f;
	}
	
	void Update()
	{
		if(elapsed >= duration)
			return;
		elapsed += Time.deltaTime;
		shown = elapsed >= duration ? target : Mathf.Lerp(from, target, elapsed / duration);
		Show();
	}
	
	void Show()
	{
		if(label == null)
			label = GetComponent<UILabel>();
		label.text = ((int)shown).ToString("#,##0");
	}
}
