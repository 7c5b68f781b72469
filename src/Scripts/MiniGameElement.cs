/*
 * A serializable pairing of a string id with a scene GameObject. It also carries a runtime sector
 * number and an effect controller that Init attaches to that object.
 */
using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class MiniGameElement : ICloneable
    {
        [SerializeField] private string _id;
        [SerializeField] private GameObject _gameObject;

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public GameObject GameObject
        {
            get { return _gameObject; }
            set { _gameObject = value; }
        }

        public int SectorId { get; set; }
        public ObjectEffectController EffectController { get; private set; }

        public void Init()
        {
            EffectController = _gameObject.AddComponent<ObjectEffectController>();
        }

        public MiniGameElement Clone()
        {
            return (this as ICloneable).Clone() as MiniGameElement;
        }

        object ICloneable.Clone()
        {
            // MemberwiseClone is shallow, so the copy shares the same GameObject and
            // EffectController as the original.
            return MemberwiseClone();
        }
    }
}
