/*
 * Holds inspector-assigned references used to set up one entity: its rig and mesh objects,
 * prefabs, renderer, per-player material lists, turret flag and attack handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntitySetupHelper : MonoBehaviour
{
    public string shortID;

    public GameObject skeleton;
    public GameObject SkeletalMesh;
    public GameObject wayPointPrefab;
    public GameObject turretPrefab;

    public Renderer meshRenderer;

    public List<Material> materialsForPlayer1;
    public List<Material> materialsForPlayer2;

    public bool unitIsTurret;
    public List<AttackHandler> attackHandler = new List<AttackHandler>();

    public GameObject unitToBeRepaired;
}
