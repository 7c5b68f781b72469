using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>Spawns particle effects by name from the prefabs in Resources "Particles/".</summary>
    public class ParticlesManager : MonoBehaviour
    {
        private const string PARTICLES_PATH = "Particles/";

        public static ParticlesManager CreateInstance()
        {
            GameObject managerObject = new GameObject("ParticlesManager");
            DontDestroyOnLoad(managerObject);
            return managerObject.AddComponent<ParticlesManager>();
        }

        public GameObject SpawnParticles(string name, Vector3 position, Vector3 rotation = default(Vector3))
        {
            GameObject prefab = Resources.Load<GameObject>(PARTICLES_PATH + name);
            if (prefab == null)
            {
                Debug.LogWarning("Particles not found: " + name);
                return null;
            }
            return Instantiate(prefab, position, Quaternion.Euler(rotation));
        }

        public GameObject SpawnAndGetParticles(string name, Vector3 position)
        {
            return SpawnParticles(name, position);
        }

        /// <summary>Spawns world particles where a UI element (overlay canvas: world point = screen point) is seen.</summary>
        public GameObject SpawnAndGetWorldParticlesAtUiPosition(string name, Vector3 uiPosition)
        {
            Camera camera = Camera.main;
            return SpawnParticles(name, camera.ScreenToWorldPoint(new Vector3(uiPosition.x, uiPosition.y, camera.nearClipPlane)));
        }

        public GameObject SpawnWin()
        {
            return SpawnParticles("win", Camera.main.transform.position);
        }
    }
}
