/*
 * Base bar that maps CurrentValue divided by MaxValue onto a serialized Slider whenever UpdateFill
 * is called; Start runs the overridable Setup hook.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillBar : MonoBehaviour
{
  public float MaxValue;
  public float CurrentValue;

  [SerializeField]
  Slider fillbar;
  public Vector2 Offset = new Vector2(0.0f, 0.0f);

  void Start()
  {
    Setup();
  }

  protected virtual void Setup()
  {
  }

  public void UpdateFill()
  {
    fillbar.value = GetFillAmount();
  }

  private float GetFillAmount()
  {
    return CurrentValue / MaxValue;
  }

  void Update()
  {
  }
}
