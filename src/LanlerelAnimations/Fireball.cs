/*
 * Projectile that turns on its collider 0.2 seconds after Start and destroys itself after life
 * seconds. When it enters a non-trigger collider that is not on layer 2 and whose root is not the
 * owner, it pushes every nearby rigidbody that is not a fireball with an explosion force, spawns
 * the explosion object at its position and destroys itself. SetOwner must be called before any
 * hit, since a null owner makes every hit ignored.
 */
using UnityEngine;

namespace LanlerelAnimations
{
    /// <summary>Script for Dragon Scene it adds explosion forces, and has a set up for a explosion particle on impact</summary>
    public class Fireball : MonoBehaviour
    {
        public GameObject explotion;
        public float velocity = 500f;
        protected GameObject owner;
        public float force = 500f;
        public float radius = 2f;
        public float life = 10f;
        private Collider c;

        public void SetOwner( GameObject owner)
        {
            this.owner = owner;
        }

        private void Start()
        {
                Invoke("EnableCollider", 0.2f);
            Destroy(this.gameObject, life);
        }

        private void EnableCollider()
        {
            c = GetComponent<Collider>();
            if (c) c.enabled = true;
        }

        private  void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == 2 )
            {
                return;
            }

            if (other.isTrigger)
            {
                return;
            }

            if (owner == null || other.transform.root == owner.transform)
            {
                return;
            }

            Collider[] cs = Physics.OverlapSphere(transform.position, radius);

            foreach (var col in cs)
            {
                // Fireballs inside the radius get no push.
                if (col.GetComponent<Fireball>())
                {
                    continue;
                }
                Rigidbody r = col.GetComponent<Rigidbody>();

                if (r)
                    r.AddExplosionForce(force, transform.position, radius);
            }

            Destroy(this.gameObject);
            {
                // Destroy is deferred to the end of the frame, so transform.position still holds
                // the impact point here; the spawned copy lasts 2 seconds.
                GameObject g = Instantiate( explotion );
                g.transform.position = transform.position;
                Destroy(g, 2f);
            }
        }


    }
}
