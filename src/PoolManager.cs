/*
 * Pools MonoBehaviour objects keyed by their exact runtime type. unused keeps a queue of idle
 * objects per type, and instanceOfObj keeps one template per type for cloning. RequestFromPool
 * reuses a queued object when one exists, otherwise clones the template, and otherwise loads a
 * prefab from Resources by folder and type name. PoolObject takes an object back: it queues it,
 * calls Pooled, parents it under this transform and moves it far along local x. Every child
 * present at Start is pooled, so objects placed in the scene seed both dictionaries before any
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour {
    public static PoolManager pm;

    /// <summary>
    /// Keys come from GetType when objects are returned, so each subclass has its own queue,
    /// separate from its base type's.
    /// </summary>
    public Dictionary<Type, Queue<PoolableObject>> unused = new Dictionary<Type, Queue<PoolableObject>>();
    /// <summary>
    /// Only the first object seen for a type is stored; later ones never replace it.
    /// </summary>
    public Dictionary<Type, PoolableObject> instanceOfObj = new Dictionary<Type, PoolableObject>();

    private void Awake() {
        pm = this;
    }

    private void Start() {
        LoadChildrenIntoPool();
    }

    /// <summary>
    /// Each direct child goes through PoolObject, which also makes the first child of each type its
    /// template.
    /// </summary>
    private void LoadChildrenIntoPool() {
        for (int i = 0; i < this.transform.childCount; i++) {
            PoolableObject obj = transform.GetChild(i).GetComponent<PoolableObject>();
            PoolObject(obj);
        }
    }

    public T RequestFromPool<T>(Vector3 pos, bool worldSpacePos = true) where T : PoolableObject {
        // The type argument is the pool key, and the result is cast back to it.
        return (T)RequestFromPool(typeof(T), pos, worldSpacePos);
    }
    public PoolableObject RequestFromPool(Type objClass, Vector3 pos, bool worldSpacePos = true) {
        PoolableObject obj;
        if (TryGetUnusedObject(objClass, out obj)) {
            // A reused GridObject that still carries a grid index is returned without positioning
            // or RequestedFromPool; callers such as LevelGenerator check gridIndex themselves.
            if (obj.IsSameOrSubclassOf<GridObject>() && ((GridObject)obj).gridIndex != -1) {
                Debug.Log("Gridobject is already used");
                return obj;
            }

            // A pooled object's parent is this transform, so a local position here is relative to
            // the pool.
            if (worldSpacePos) {
                obj.transform.position = pos;
            } else {
                obj.transform.localPosition = pos;
            }
            obj.RequestedFromPool();
            return obj;
        } else {
            // For a new instance a local position is turned into a world position through this
            // transform, so it lands where a reused object would.
            Vector3 toTranformPos = worldSpacePos ? pos : this.transform.TransformPoint(pos);

            if (instanceOfObj.ContainsKey(objClass)) {
                PoolableObject template = instanceOfObj[objClass];
                // The clone is parented under the pool; Pooled then RequestedFromPool give it the
                // same reset-and-subscribe sequence a reused object gets.
                obj = Instantiate(template, toTranformPos, Quaternion.identity, this.transform).GetComponent<PoolableObject>();

                obj.Pooled();
                obj.RequestedFromPool();

                return obj;
            } else {
                // The prefab path is the folder from GetFolderPath plus the type name, e.g. a
                // GridObject subclass named Foo loads "Pool/GridObjects/Foo".
                obj = Instantiate((GameObject)Resources.Load(GetFolderPath(objClass) + objClass.Name), toTranformPos, Quaternion.identity, this.transform).GetComponent<PoolableObject>();

                // The new instance becomes the template, so later misses clone it instead of
                // loading from Resources again.
                if (!instanceOfObj.ContainsKey(objClass)) {
                    instanceOfObj.Add(objClass, obj);
                }

                obj.RequestedFromPool();

                return obj;
            }
        }
    }

    /// <summary>
    /// Returns false when the type was never pooled or its queue is empty; otherwise dequeues the
    /// oldest idle object.
    /// </summary>
    private bool TryGetUnusedObject(Type type, out PoolableObject poolObj) {
        poolObj = null;
        if (!unused.ContainsKey(type)) { return false;}
        if (unused[type].Count == 0 ) { return false;}

        int amountbefore = unused[type].Count;
        poolObj = unused[type].Dequeue();

        // PoolObject refuses duplicates, so the dequeued object should no longer be in the queue;
        // this only logs if it is.
        if (unused[type].Contains(poolObj)) {
            Debug.LogWarningFormat("Object was not removed from list, \nthe length before was {0} now it's {1}", amountbefore, unused[type].Count);
        }

        return true;
    }

    private string GetFolderPath(Type objClass) {
        // IsSubclassOf is strict, so GridObject, BubbleAddon and GameMode themselves resolve to
        // "Pool/Misc/".
        if (objClass.IsSubclassOf(typeof(GridObject))) {
            return "Pool/GridObjects/";
        } else if (objClass.IsSubclassOf(typeof(BubbleAddon))) {
            return "Pool/BubbleAddons/";
        } else if (objClass.IsSubclassOf(typeof(GameMode))) {
            return "Pool/GameModes/";
        } else {
            return "Pool/Misc/";
        }
    }

    public void PoolObject(PoolableObject objToPool) {
        Type objClass = objToPool.GetType();

        if (unused.ContainsKey(objClass)) {
            // A duplicate return is logged and ignored, so Pooled, reparenting and moving are not
            // repeated.
            if (unused[objClass].Contains(objToPool)) {
                Debug.LogWarningFormat("Object is already in pool id {0}", objToPool.name);
                return;
            } else {
                unused[objClass].Enqueue(objToPool);
            }
        } else {
            // The first returned object of a type creates that type's queue.
            unused.Add(objClass, new Queue<PoolableObject>(new PoolableObject[] { objToPool }));
        }

        objToPool.Pooled();

        if (objToPool.transform.parent != this.transform) {
            objToPool.transform.SetParent(this.transform);
        }
        // Only local x is changed, moving the idle object out of view while y and z stay as they
        // were.
        objToPool.transform.SetLocalPositionX(10000f);

        if (!instanceOfObj.ContainsKey(objClass)) {
            instanceOfObj.Add(objClass, objToPool);
        }
    }

    /// <summary>
    /// Editor context menu: lists every idle object's name, then every type that has a template.
    /// </summary>
    [ContextMenu("Print pool")]
    void PrintPool() {
        string debugString = "Pool: ";
        foreach (KeyValuePair<Type, Queue<PoolableObject>> queues in unused) {
            foreach (PoolableObject obj in queues.Value) {
                debugString += string.Format("\n {0}", obj.name );
            }
        }
        debugString += "\n\nCopy this:";
        foreach (KeyValuePair<Type, PoolableObject> instance in instanceOfObj) {
            debugString += string.Format("\n {0}", instance.Key);
        }

        Debug.Log(debugString);
    }

}
