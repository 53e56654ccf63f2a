/*
 * Floating energy-cost label pinned over a world position in screen space. Setup places it, shows
 * the value and destroys the object once the animator enters its AnimatorFinished state. Play
 * picks the animation trigger by comparing the slot with the local player's faction.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyCostsElement : MonoBehaviour
{
  public GameObject PlayerElements;
  public Text TxtCostPlayer;
  public Animator Animator;
  public Vector2 Offset;
  private Vector2 SpawnPos;

  public void Setup(Vector2 pos, int value)
  {
    SpawnPos = pos;
    UpdatePosition(SpawnPos);

    var valueString = value.ToString();
    TxtCostPlayer.text = value.ToString();

    PlayerElements.SetActive(true);

    // The object lives only until the animation reaches the state carrying AnimatorFinished.
    Animator.GetBehaviour<AnimatorFinished>().OnStateEntered += () =>
    {
      Destroy(gameObject);
    };
  }

  private void UpdatePosForDeltaChange(Vector3 deltaChange)
  {
    UpdatePosition(SpawnPos - deltaChange.ToVector2());
  }

  public void Play(PlayerSlot slot)
  {
    if (slot == GameManager.Instance.PlayerFaction)
    {
      Animator.SetTrigger("PlayPlayer1");
    }
    else
    {
      Animator.SetTrigger("PlayPlayer2");
    }
  }

  void Update()
  {
  }

  public void UpdatePosition(Vector2 pos)
  {
    Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, pos);
    Vector2 viewportPosition = Camera.main.WorldToViewportPoint(pos);
    Vector2 worldPosition = Camera.main.WorldToScreenPoint(pos);
    
    RectTransform ThisRectTrans = this.transform as RectTransform;
    // Both anchors sit at the point's viewport position (0 to 1 per axis), so Offset counts in
    // parent units from that point; for example viewport (0.5, 0.25) pins it at mid-width, a
    // quarter up.
    ThisRectTrans.anchorMin = ThisRectTrans.anchorMax = viewportPosition;
    ThisRectTrans.anchoredPosition = Offset;
  }

  public void OnDestroy()
  {
  }
}
