/*
 * Spins this object's RectTransform about its z axis at Speed degrees per second, caching the
 * RectTransform in Awake; a negative Speed turns the other way.
 */
using UnityEngine;

public class RectRotator : MonoBehaviour
{
    public float Speed;

    private RectTransform _rectTrans;
    private RectTransform RectTransform
    {
        get { return _rectTrans; }
    }

	public void Awake()
	{
		_rectTrans = transform as RectTransform;
	}

    public void Update()
    {
        RectTransform.Rotate(new Vector3(0, 0, Speed * Time.deltaTime));
    }
}
