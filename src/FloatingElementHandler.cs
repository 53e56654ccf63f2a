/*
 * Moves a reward icon on screen from where it sits to a target position, as a floating pickup
 * effect. Initialise records the start position, hides the icon and starts a coroutine that waits
 * count × delayPerItem seconds before showing the icon and setting the move flag. For example,
 * count 3 with the default delay gives 0.3 s, so icons given rising counts leave one after
 * another. Update then eases the icon toward the target with growing speed and deactivates the
 * object once it arrives.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FloatingElementHandler : MonoBehaviour
{
    [SerializeField] private Image rewardIcon;
    [SerializeField] private float speed;
    [SerializeField] private float acceleration = 3f;
    [SerializeField] private float delayPerItem = 0.1f;
    private RectTransform rect;
    private Vector2 startPos;
    private float timer;
    private bool move;
    private Vector2 targetPos;

    public void Initialise(string iconID, int count, Vector2 _targetPos)
    {
        targetPos = _targetPos;
        rewardIcon.sprite = GlobalAppData.instance.GetIconAtFolder("UI", iconID);
        rect = GetComponent<RectTransform>();
        // The start is taken from the current world position, so the object must already be placed
        // before Initialise is called.
        startPos = transform.position;
        rewardIcon.enabled = false;
        move = false;
        rect.localScale = new Vector3(1f, 1f, 1f);
        StartCoroutine(start(count));
    }

    IEnumerator start(int count)
    {
        yield return new WaitForSeconds(((float)count) * delayPerItem);
        rewardIcon.enabled = true;
        move = true;
    }

    void Update()
    {
        if (move)
        {
            // timer is the interpolation fraction; with speed 2 and a 0.02 s frame it grows by
            // 0.04 per frame, and faster each frame as speed rises.
            timer += (Time.deltaTime * speed);
            speed += acceleration * Time.deltaTime;

            // Mathf.Lerp clamps its fraction to 0–1, so a final step past 1 lands exactly on the
            // target.
            Vector2 p = new Vector2(Mathf.Lerp(startPos.x, targetPos.x, timer), Mathf.Lerp(startPos.y, targetPos.y, timer));
            transform.position = p;

            if (timer >= 1f)
            {
                move = false;
                gameObject.SetActive(false);
            }
        }
    }
}
