/*
 * Instantiates configured Resources prefabs under given parents when InstantiateObjects is called.
 */
using System;
using UnityEngine;

public class InstantiateObjectFromResources : MonoBehaviour
{
    [SerializeField]
    private InstantiateObject[] instantiateObjects;

    [Serializable]
    public class InstantiateObject
    {
        [SerializeField]
        private string objectPath;
        public string ObjectPath { get { return objectPath; } }

        [SerializeField]
        private Transform parent;
        public Transform Parent { get { return parent; } }
    }

    public void InstantiateObjects()
    {
        for (int i = 0; i < instantiateObjects.Length; i++)
        {
            GameObject gameObject = Instantiate(Resources.Load<GameObject>(instantiateObjects[i].ObjectPath));
            // Setting parent keeps world pose, so local position, rotation and scale are reset to
            // put the object at the parent's origin.
            gameObject.transform.parent = instantiateObjects[i].Parent;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;
        }
    }
}
