/*
 * Editor gizmo for a particles pivot. When the object is selected, it draws an icon at the
 * transform and, if DrawTail is set, a red arrow whose direction comes from Angle. DrawTail and
 * Angle expose the serialized settings read-only.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class ParticlesPivotHelper : MonoBehaviour
    {
        [SerializeField]
        private bool _drawTail=true;

        /// <summary>
        /// Direction step: 1 to 16 maps to 0° to 330° in 22° steps.
        /// </summary>
        [SerializeField, Range(1,16)]
        private int _angle=1;


        public bool DrawTail
        {
            get
            {
                return _drawTail;
            }
        }

        public int Angle
        {
            get
            {
                return _angle;
            }
        }

        protected void OnDrawGizmosSelected()
        {
            // Skips drawing when the scene camera does not render this object's layer.
            if((Camera.current.cullingMask&(1<<gameObject.layer))==0)
            {
                return;
            }

            Gizmos.DrawIcon(transform.position, "particlesPivot");

            if(!_drawTail)
            {
                return;
            }

            Camera viewCamera=Camera.current;

            if(viewCamera==null)
            {
                return;
            }

            Gizmos.color=Color.red;

            Matrix4x4 prevGizmosMatrix=Gizmos.matrix;

            // The pivot's screen point and a point 100 pixels above it, converted back to world,
            // give the world length of 100 pixels at the pivot's depth.
            Vector3 worldPos=viewCamera.WorldToScreenPoint(transform.position);
            Vector3 finalPos=new Vector3(worldPos.x, worldPos.y+100.0f, worldPos.z);
            
            Vector3 worldFrom=viewCamera.ScreenToWorldPoint(worldPos);
            Vector3 worldTo=viewCamera.ScreenToWorldPoint(finalPos);
            Vector3 scale=Vector3.one*(worldFrom-worldTo).magnitude;

            // The camera rotation keeps the arrow in the screen plane. The scale makes one local
            // unit equal 100 pixels, so the arrow keeps its screen size while zooming.
            Gizmos.matrix=Matrix4x4.TRS(transform.position, viewCamera.transform.rotation, scale);

            // delta is 3°; the two arrowhead points sit 3° either side of the tip at 0.85 of its
            // length.
            const float delta=Mathf.PI/60.0f;
            // Angle 1 gives 0 rad, an arrow straight up (sin 0, cos 0 = (0,1)). Angle 5 gives 88°,
            // nearly pointing right, so angles grow clockwise.
            float baseAngle=((_angle-1)*22*Mathf.Deg2Rad);
            Vector3 p0=new Vector3(Mathf.Sin(baseAngle), Mathf.Cos(baseAngle), 0.0f)*1.0f;
            Vector3 p1=new Vector3(Mathf.Sin(baseAngle-delta), Mathf.Cos(baseAngle-delta), 0.0f)*0.85f;
            Vector3 p2=new Vector3(Mathf.Sin(baseAngle+delta), Mathf.Cos(baseAngle+delta), 0.0f)*0.85f;
            Gizmos.DrawLine(Vector3.zero, p0);
            Gizmos.DrawLine(p0, p1);
            Gizmos.DrawLine(p0, p2);

            // Restored so later gizmos are not drawn with this matrix.
            Gizmos.matrix=prevGizmosMatrix;
        }
    }
}
