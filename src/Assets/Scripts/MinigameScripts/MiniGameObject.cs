/*
 * Scene object that exposes a string Id set in the inspector and a SectorId that other code
 * assigns after instantiation, and that gives itself an ObjectEffectController.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class MiniGameObject : MonoBehaviour
    {
        #region Private fields
        [SerializeField]
        private string _id;
        #endregion

        #region Properties

        public string Id { get { return _id; } }

        /// <summary>
        /// Should be set just after instiating
        /// </summary>
        public int SectorId { get; set; }

        public ObjectEffectController EffectController { get; private set; }
        #endregion

        protected void Awake()
        {
            // Awake adds a new ObjectEffectController rather than looking one up, so
            // EffectController is null until Awake has run.
            EffectController = gameObject.AddComponent<ObjectEffectController>();
        }

    }
}
