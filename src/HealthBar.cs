using UnityEngine;

/// <summary>
/// The in-race HP bar: a filled sprite whose fillAmount is the share of HP left.
/// </summary>
public class HealthBar : UISprite {
}
