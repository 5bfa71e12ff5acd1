/*
 * Pools Unity GameObjects by string key. A lazily created singleton holds one ObjectPool per name,
 * and each pool is created on the first getObject call with the given object as its template.
 * GetObj pops an inactive instance or clones the template, resets its local position and scale,
 * and activates it. Recover detaches an instance, deactivates it and stacks it. ClearObject
 * destroys the stacked instances and drops the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameMgr
{
    public class GamePoolManger
    {
        /// <summary>
        /// Filled lazily by GetIntance; the public constructor still allows separate managers with
        /// their own pools.
        /// </summary>
        public static GamePoolManger _intance;

        private Dictionary<string, ObjectPool> dicPool;

        public static GamePoolManger GetIntance()
        {
            if (_intance == null)
            {
                _intance = new GamePoolManger();
            }
            return _intance;
        }

        public GamePoolManger()
        {
            dicPool = new Dictionary<string, ObjectPool>();
        }

        public GameObject getObject(string name, GameObject obj)
        {
            // For an existing key the obj argument is ignored, and the pool keeps cloning the
            // template passed on the first call for that name.
            if (dicPool.ContainsKey(name))
            {
                return dicPool[name].GetObj();
            }
            else
            {
                ObjectPool temp = new ObjectPool(name, obj);
                dicPool.Add(name, temp);
                return temp.GetObj();
            }
        }

        public void RecoverObject(string name, GameObject obj)
        {
            // Recovering under an unknown name does nothing, so the object stays active where it
            // is.
            if (dicPool.ContainsKey(name))
            {
                dicPool[name].Recover(obj);
            }

        }

        public void ClearObject(string name)
        {
            if (dicPool.ContainsKey(name))
            {
                dicPool[name].ClearPool();
                dicPool.Remove(name);
            }
        }

        private class ObjectPool
        {
            private Stack<GameObject> poolList;//栈
            private string poolName;//名称
            private GameObject baseObj;//基础对象

            public ObjectPool(string name, GameObject obj)
            {
                this.poolName = name;
                this.baseObj = obj;
                this.poolList = new Stack<GameObject>();
            }


            public GameObject GetObj()
            {
                GameObject temp;
                if (this.poolList.Count == 0)
                {
                    temp = MonoBehaviour.Instantiate(this.baseObj) as GameObject;
                    temp.transform.localPosition = Vector3.zero;
                    temp.transform.localScale = Vector3.one;
                }
                else
                {
                    temp = this.poolList.Pop();
                    temp.transform.localPosition = Vector3.zero;
                    temp.transform.localScale = Vector3.one;
                }

                temp.SetActive(true);
                return temp;
            }

            public void Recover(GameObject obj)
            {
                // The Contains check, a linear scan, stops an instance from being stacked twice,
                // which would let GetObj hand it to two callers.
                if (!this.poolList.Contains(obj))
                {
                    obj.transform.SetParent(null);
                    obj.SetActive(false);
                    this.poolList.Push(obj);
                }

            }

            public void Release()
            {
                // Only stacked, inactive instances are destroyed; instances already handed out by
                // GetObj are not tracked and survive.
                while (this.poolList.Count > 0)
                {
                    GameObject obj = this.poolList.Pop();
                    MonoBehaviour.Destroy(obj);
                }
                this.poolList.Clear();
            }

            public void ClearPool()
            {
                Release();
            }


        }
    }
}
