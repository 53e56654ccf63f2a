/*
 * Recycles projectile objects so they do not have to be instantiated again and again. AddEntity
 * first looks for an inactive pooled object whose name matches the prefab. If it finds one it
 * reactivates it, and otherwise it instantiates a new copy. The projectile's OnDestroyProjectile
 * event then calls AddEntityToContainer, which deactivates the object, parents it under
 * bulletContainer and puts it back in the pool.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EntityIdToPrefabMapping
{
    public string EntityId;
    public GameObject Prefab;
}

public class EntityPool : MonoBehaviour
{
    public static EntityPool instance;

    [SerializeField]
    private GameObject bulletContainer;

    private List<GameObject> bulletPool = new List<GameObject>();
    
    
    void Start()
    {
        // The first EntityPool to run Start becomes the instance, and later ones do not replace
        // it.
        if (instance == null)
        {
            instance = this;
        }
    }

    public GameObject AddEntity(GameObject entityPrefab, EntityTypes type)
    {
        GameObject entity = null;

        switch (type)
        {
            case EntityTypes.Projectiles:
                {
                    ProjectileBase newProjectile = null;
                    //Search if we have created projectiles of the same type in the pool we instantiate this one.
                    entity = entityInContainer(entityPrefab, bulletPool);

                    if (entity != null)
                    {
                        // Taken out of the pool so the same object cannot be handed out twice
                        // while in use.
                        bulletPool.Remove(entity);

                        //Reset antiguo enemigo con estados desactivados
                        newProjectile = entity.GetComponent<ProjectileBase>();
                        // Subscribed again on every reuse, because AddEntityToContainer removes
                        // the subscription when the object is pooled.
                        newProjectile.OnDestroyProjectile += AddEntityToContainer;
                        entity.SetActive(true);

                        entity.transform.parent = null;

                        // re enable script
                        newProjectile.enabled = true;
                        entity.GetComponent<Collider>().enabled = true;
                        return entity;
                    }

                    //If we didnt have this projectile, instantiate it
                    entity = Object.Instantiate(entityPrefab);
                    // Removing Unity's "(Clone)" suffix lets entityInContainer match this object
                    // by prefab name later.
                    entity.name = entityPrefab.name;
                    newProjectile = entity.GetComponent<ProjectileBase>();
                    if (newProjectile != null)
                    {
                        newProjectile.OnDestroyProjectile += AddEntityToContainer;
                    }
                    else
                    {
                        Debug.Log("THIS BULLET HAS NO FRIGGEN PROJECTILE BASE: " + entityPrefab.name);
                    }
                    return entity;
                }
            default:
                // Any type other than Projectiles is logged and gives null.
                Debug.LogError("POOLING ERROR: COULDNT FIND ENTITY");
                break;
        }
        return entity;
    }

    public void AddEntityToContainer(ProjectileBase projectile, GameObject entity, EntityTypes type)
    {
        entity.gameObject.SetActive(false);

        switch (type)
        {
            case EntityTypes.Projectiles:
                entity.transform.parent = bulletContainer.transform;
                transform.localPosition = Vector3.zero;
                bulletPool.Add(entity);
                // Unsubscribing here keeps the handler attached only once per time the object is
                // handed out.
                entity.GetComponent<ProjectileBase>().OnDestroyProjectile -= AddEntityToContainer;
                break;
            default:
                break;
        }
    }

    private GameObject entityInContainer(GameObject entityPrefab, List<GameObject> container)
    {
        foreach (var entity in container)
        {
            if (entity == null)
            {
                // Returning straight after the removal stops the loop on the changed list. The
                // caller then sees null and instantiates a new object.
                container.Remove(entity);
                return null;
            }
            if (entity.name == entityPrefab.name)
            {
                return entity;
            }
        }

        return null;
    }
}
