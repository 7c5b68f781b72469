using Dramevio.PreSchool;
using UnityEngine;
using UnityEngine.UI;

namespace Preschool.Zoomer
{
    public class ZoomerTitle : LessonWidget
    {
        [SerializeField]
        private Text _text;

        public string Text
        {
            get { return _text.text; }
            set { _text.text = value; }
        }
    }
}
