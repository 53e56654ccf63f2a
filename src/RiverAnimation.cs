/*
 * Scrolls the main texture of one material on a renderer every frame, which makes the surface
 * appear to flow.
 */
using UnityEngine;

public class RiverAnimation : MonoBehaviour
{
    [SerializeField]
    private Renderer river;
    [SerializeField]
    private int materialID;
    [SerializeField]
    private float speed;
    [SerializeField]
    private float offsetX;
    [SerializeField]
    private float offsetY;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Scaling by frame time keeps the drift steady per second, e.g. offsetX 0.1 with speed 2
        // moves 0.2 units each second.
        float offset_x = offsetX * Time.deltaTime * speed;
        float offset_y = offsetY * Time.deltaTime * speed;
        Vector2 vec = river.materials[materialID].GetTextureOffset(@"_MainTex");
        river.materials[materialID].SetTextureOffset(@"_MainTex",new Vector2(vec.x + offset_x, vec.y + offset_y));
    }
}
