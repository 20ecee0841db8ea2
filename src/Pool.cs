using UnityEngine;

/// <summary>
/// One pool entry: a prefab and how many copies to make. obj_list and t_list are parallel arrays,
/// so slot i in both refers to the same instance.
/// </summary>
[System.Serializable]
public class Pooled
{
    public GameObject prefab;
    public int count = 1;
    [HideInInspector]
    public GameObject[] obj_list;
    [HideInInspector]
    public Transform[] t_list;
}

public class Pool : MonoBehaviour {
    public Pooled[] pooled_objs;

    public static Pooled[] st_pooled_objs;

    /// <summary>
    /// Adds or deletes a Pooled object at the end of the array.
    /// </summary>
    /// <param name="index">Index.</param>
    public void AddOrDelete (int index)
    {
        Pooled[] previous = new Pooled[pooled_objs.Length];
        // previous keeps the current array so its entries can be copied into the resized one.
        previous = pooled_objs;

        //If we click +
        if(index == 1)
        {
            // Growing keeps every existing entry; the new last slot starts null.
            pooled_objs= new Pooled[pooled_objs.Length+1];
            for(int i = 0; i< previous.Length; i++)
            {
                pooled_objs[i] = previous[i];
            }
        }

        //If we click -
        if(index == -1)
        {
            //First we clear the array that leave before to make -1
            Clear(pooled_objs.Length-1);
            // Shrinking copies all but the last entry, whose instances the Clear call above has
            // already destroyed.
            pooled_objs= new Pooled[pooled_objs.Length-1];
            for(int i = 0; i<pooled_objs.Length; i++)
            {
                pooled_objs[i] = previous[i];
            }
        }
    }

    /// <summary>
    /// Rebuilds every entry that has a prefab. Old instances are destroyed first, so pressing
    /// create again never leaves duplicates. Entries with no prefab are left as they are.
    /// </summary>
    public void Create()
    {
        for (int j = 0; j < pooled_objs.Length; j++)
        {
            if (pooled_objs[j].prefab != null)
            {
                //Destroy before create each time we are click in create button
                for (int i = 0; i < pooled_objs[j].obj_list.Length; i++)
                {
                    if (pooled_objs[j].obj_list[i] != null)
                    {
                        DestroyImmediate(pooled_objs[j].obj_list[i]);
                    }
                }
                // With count 0 the lists become empty and nothing is instantiated.
                pooled_objs[j].obj_list = new GameObject[pooled_objs[j].count];
                pooled_objs[j].t_list = new Transform[pooled_objs[j].count];

                if (pooled_objs[j].prefab != null && pooled_objs[j].count > 0)
                {
                    for (int i = 0; i < pooled_objs[j].obj_list.Length; i++)
                    {
                        GameObject instance = Instantiate(pooled_objs[j].prefab) as GameObject;
                        // Instances start inactive, because Get and GetEnabled treat an inactive
                        // instance as free.
                        instance.SetActive(false);

                        pooled_objs[j].obj_list[i] = instance;
                        pooled_objs[j].t_list[i] = instance.transform;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clear the specified c_index.
    /// </summary>
    /// <param name="c_index">C index.</param>
    public void Clear (int c_index)
    {
        // -1 clears every entry; any other value clears only that entry. In the -1 loop, an entry
        // with a null prefab is skipped.
        if(c_index == -1)
        {
            for (int j = 0; j < pooled_objs.Length; j++)
            {
                if (pooled_objs[j].prefab == null)
                {
                    continue;
                }

                for (int i = 0; i < pooled_objs[j].obj_list.Length; i++)
                {
                    if (pooled_objs[j].obj_list[i] != null)
                    {
                        DestroyImmediate(pooled_objs[j].obj_list[i].gameObject);
                    }
                }
                pooled_objs[j].obj_list = new GameObject[pooled_objs[j].count];
                pooled_objs[j].t_list = new Transform[pooled_objs[j].count];
            }
        }
        else
        {
            if (pooled_objs[c_index].prefab == null)
            {
                return;
            }

            Pooled pool = pooled_objs[c_index];   
            for (int i = 0; i < pool.obj_list.Length; i++)
            {
                if (pool.obj_list[i] != null)
                {
                    DestroyImmediate(pool.obj_list[i].gameObject);
                }
            }
            pool.obj_list = new GameObject[pool.count];
            pool.t_list = new Transform[pool.count];
        }
    }

    void Awake ()
    {
        st_pooled_objs = new Pooled[pooled_objs.Length];
        // The static field refers to this same array, so the static getters see this component's
        // entries. If several Pools run Awake, the last one wins.
        st_pooled_objs = pooled_objs;
    }

    /// <summary>
    /// Used to get an object from the pool without enabling this object.
    /// </summary>
    /// <returns>The Gameobject from the pool.</returns>
    /// <param name="index">Index of the pooled object.</param>
    public static GameObject Get(int index)
    {
        // Returns null when every instance is active, so callers must handle a null result.
        if (index < st_pooled_objs.Length)
        {
            GameObject go = null;

            for (int i = 0; i < st_pooled_objs[index].obj_list.Length; i++)
            {
                // The first inactive instance from slot 0 up is handed out.
                if (!st_pooled_objs[index].obj_list[i].activeInHierarchy)
                {
                    go = st_pooled_objs[index].obj_list[i];
                    break;
                }
            }
            return go;
        }
        Debug.Log("pooled object index " + index + " not exist");
        return null;
    }

    /// <summary>
    /// Used to get an object from the pool and enabling the object.
    /// </summary>
    /// <returns>The Gameobject from the pool.</returns>
    /// <param name="index">Index of pooled object.</param>
    /// <param name="pos">The position for this object.</param>
    /// <param name="rot">Rotation for this object.</param>
    public static GameObject GetEnabled(int index, Vector3 pos, Quaternion rot)
    {
        if (index < st_pooled_objs.Length)
        {
            GameObject go = null;

            for (int i = 0; i < st_pooled_objs[index].obj_list.Length; i++)
            {
                if (!st_pooled_objs[index].obj_list[i].activeInHierarchy)
                {
                    // Pose is set before SetActive, so OnEnable handlers already see the final
                    // position and rotation.
                    st_pooled_objs[index].t_list[i].position = pos;
                    st_pooled_objs[index].t_list[i].rotation = rot;
                    go = st_pooled_objs[index].obj_list[i];
                    go.SetActive(true);
                    break;
                }
            }
            return go;
        }
        Debug.Log("pooled object index " + index + " not exist");
        return null;
    }
}
