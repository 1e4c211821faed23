// Stand-in for the Unity engine: game objects and their transforms.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.objects.Add(this);
        }

        /// <summary>
        /// False while the object or any parent is inactive, and once it is destroyed.
        /// </summary>
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This only runs Awake where one is due; unlike Unity, no OnEnable or OnDisable is called.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy)
            {
                (component as MonoBehaviour)?.Awaken();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Looks on the object itself first, then depth first in its children that are set active.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        /// <summary>
        /// Calls the method of that name, public or not, on every script of the object.
        /// </summary>
        public void SendMessage(string methodName)
        {
            // A message that no script answers is dropped silently here, whereas Unity by default
            // logs an error that it has no receiver.
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    PlayerLoop.Call(behaviour, methodName);
                }
            }
        }

        /// <summary>
        /// Runs Awake on every script that is now active in the hierarchy for the first time.
        /// </summary>
        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in components.ToArray())
            {
                (component as MonoBehaviour)?.Awaken();
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.Wake();
            }
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(name) { activeSelf = activeSelf };
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localScale = transform.localScale;
            clone.transform.Attach(parent);
            foreach (Component component in components)
            {
                if (!(component is Transform))
                {
                    clone.components.Add(component.CloneTo(clone));
                }
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.Clone(clone.transform);
            }
            return clone;
        }

        internal void Remove()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                Destroy(child.gameObject);
            }
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            transform.Attach(null);
            PlayerLoop.objects.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>
        /// World position here is just the sum of the parents' positions; unlike Unity, the
        /// parents' rotation and scale are ignored.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            Attach(newParent);
            gameObject.Wake();
        }

        internal void Attach(Transform newParent)
        {
            if (!ReferenceEquals(parent, null))
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (!ReferenceEquals(newParent, null))
            {
                newParent.children.Add(this);
            }
        }
    }
}
