using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Set the mesh that should be shown in the editor.
/// Set the boolean to false to hide the mesh in the scene worldview during runtime.
/// </summary>
[ExecuteInEditMode]

public class PolyColliderVisHelper:MonoBehaviour {

    /// <summary>
    /// Shows the collider outline mesh while true, also in edit mode.
    /// </summary>
    public bool ShowPolyColliderInGameSzene = false;
    public PolygonCollider2D PolyCollider;
    public MeshFilter PlaneMeshFilter;

    private bool ShowState = false;
    private MeshRenderer PlaneMeshRenderer;

    void Start () {

    }


    /// <summary>
    /// While shown, the mesh is rebuilt on every frame, so changes to the collider points show up
    /// at once.
    /// </summary>
    void Update() {
        if(ShowState){
            //Make sure the plane is shown constantly (if you have a maximum render distance defined)
            ShowPolyColliderVis();
        }

        if (ShowPolyColliderInGameSzene == true && ShowState == false) {
            SetShowPolyColliderVis(true);
            ShowState = true;
        }
        if (ShowPolyColliderInGameSzene == false && ShowState == true) {
            SetShowPolyColliderVis(false);
            ShowState = false;
        }
    }

    private void SetShowPolyColliderVis(bool newState) {
        bool ActionFlag = true;

        if (newState == false && ActionFlag== true)
        {
            HidePolyColliderVis();
        }

        else if (newState == true && ActionFlag == true)
        {
            ShowPolyColliderVis();
        }
    }

    private void ShowPolyColliderVis()
    {
        // Set Renderer.
        PlaneMeshRenderer = PlaneMeshFilter.GetComponent<MeshRenderer>();
        PlaneMeshRenderer.enabled = true;




        List<Vector3> verticesList = new List<Vector3>();           // List for vertex data.
        List<Vector3> normalsList = new List<Vector3>();            // List for normal data.
        // The first triangle is always listed, so fewer than three points give indices that are
        // out of range.
        List<int> trianglesList = new List<int>() { 0, 2, 1 };      // List for triangle data.

        int pointCount = -1;                                        // Count points

        foreach (Vector2 v in PolyCollider.points)
        {
            verticesList.Add(v.ToVector3());
            normalsList.Add(-Vector3.forward);     // Set norm for all vertices.

           
            pointCount++;

            // After we have stored the first triangle, store the next ones.
            if (pointCount > 2)
            {
                trianglesList.Add(0);
                trianglesList.Add(pointCount);
                trianglesList.Add(pointCount - 1);
            }
        }

        // Create mesh.
        var mesh = new Mesh();

        mesh.vertices = verticesList.ToArray();
        mesh.triangles = trianglesList.ToArray();
        mesh.normals = normalsList.ToArray();

        // Finally, we set our mesh as the mesh of the MeshFilter.
        PlaneMeshFilter.sharedMesh = mesh;

    }

    /// <summary>
    /// Needs ShowPolyColliderVis to have run first, or PlaneMeshRenderer is null.
    /// </summary>
    private void HidePolyColliderVis()
    {
        // Hide renderer.
        PlaneMeshRenderer.enabled = false;
    }
}
