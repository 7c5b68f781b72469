/*
 * Builds a row of map topic items for a package and animates it between a stacked packed state and
 * a spread unpacked row. SetupTopicsForPackage runs first: it sets the group to the scale curve's
 * starting value, grows or shrinks the topic list to the package's topic count, stacks the items
 * along Z, then gives each one its id, icon and highlight flag. UnpackTopics and PackTopics each
 * start one group-scale coroutine plus one staggered move coroutine per topic, all driven by the
 * serialized curves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool.Map
{
    public class TopicsGroupController : MonoBehaviour
    {
        #region consts
        /// <summary>
        /// Split evenly across the topics to give each one's start delay; with 4 topics they start
        /// 0.1 s apart.
        /// </summary>
        private const float UNPACK_TIME = 0.4f;
        private const float PACK_OFFSET_Z = 0.15f;
        private const float UNPACKED_POS_Y = -9.66f;
        public readonly float UNPACK_OFFSET_X = 2.6f;
        #endregion

        #region fields
        /// <summary>
        /// The first entry is the template that SetupPool clones when the list must grow.
        /// </summary>
        [SerializeField] private List<MapTopicController> _topics;

        [SerializeField] private AnimationCurve _topicMoveX;
        [SerializeField] private AnimationCurve _topicMoveY;
        [SerializeField] private AnimationCurve _topickUnpackMoveZ;
        [SerializeField] private AnimationCurve _topicPackMoveZ;
        [SerializeField] private AnimationCurve _topicsGroupScale;
        #endregion

        #region func
        public List<MapTopicController> TopicsList
        {
            get
            {
                return _topics;
            }
        }

        public void SetupTopicsForPackage(Model.MapPackageModel package, int selectedTopic, bool topicWasFirstCompleted)
        {
            float scale = _topicsGroupScale.Evaluate(0);
            transform.localScale = new Vector3(scale, scale, scale);

            SetupPool(package.TopicsList.Count);
            InitTopics(package, selectedTopic, topicWasFirstCompleted);
        }

        public void UnpackTopics(bool force)
        {
            StartCoroutine(ScaleGroup(1, force));

            float delay = UNPACK_TIME / _topics.Count;
            for (int i = 0; i < _topics.Count; ++i)
            {
                // X targets are centred on index Count/2 by integer division; with 4 topics the
                // offsets are -5.2, -2.6, 0 and 2.6, so even counts sit one step to the left.
                StartCoroutine(_topics[i].MoveUnpack(_topicMoveX, _topicMoveY, _topickUnpackMoveZ, (i - _topics.Count / 2) * UNPACK_OFFSET_X, UNPACKED_POS_Y, i * delay, force));
            }
        }

        public void PackTopics()
        {
            StartCoroutine(ScaleGroup(-1, false));

            float delay = UNPACK_TIME / _topics.Count;
            for (int i = 0; i < _topics.Count; ++i)
            {
                // Every topic heads back to X and Y zero and gets its stack depth i*PACK_OFFSET_Z
                // together with the mirrored depth (Count-1-i)*PACK_OFFSET_Z.
                StartCoroutine(_topics[i].MovePack(_topicMoveX, _topicMoveY, _topicPackMoveZ, 0, 0, i * PACK_OFFSET_Z, (_topics.Count - 1 - i) * PACK_OFFSET_Z, i * delay));
            }
        }

        private IEnumerator ScaleGroup(int dest, bool force)
        {
            // The animation length is the time of the curve's last key.
            float scaleTime = _topicsGroupScale[_topicsGroupScale.length - 1].time;
            if (dest == 1)//scale up
            {
                if (force)
                {
                    // Forced unpacking jumps straight to the curve's end value and finishes
                    // without yielding a frame.
                    float scale = _topicsGroupScale.Evaluate(scaleTime);
                    transform.localScale = new Vector3(scale, scale, scale);
                }
                else
                {
                    float dt = 0;
                    while (dt < scaleTime)
                    {
                        dt += Time.deltaTime;
                        // Min clamps the last frame so the curve's final value is applied exactly.
                        float curveValue = _topicsGroupScale.Evaluate(Mathf.Min(dt, scaleTime));
                        transform.localScale = new Vector3(curveValue, curveValue, curveValue);
                        yield return null;
                    }
                }
            }
            else if (dest == -1)
            {
                // Scaling down plays the same curve backwards from its end to time 0.
                float dt = scaleTime;
                while (dt > 0)
                {
                    dt -= Time.deltaTime;
                    float curveValue = _topicsGroupScale.Evaluate(Mathf.Max(dt, 0));
                    transform.localScale = new Vector3(curveValue, curveValue, curveValue);
                    yield return null;
                }
            }
            else
            {
                // Only 1 and -1 are accepted.
                throw new ArgumentException("wrong dest value");
            }
        }

        private void SetupPool(int newSize)
        {
            if (_topics.Count < newSize)
            {
                int count = newSize - _topics.Count;
                for (int i = 0; i < count; ++i)
                {
                    // Clones are activated and reparented, and their scale is reset to one.
                    GameObject cell = Instantiate(_topics[0].gameObject);
                    cell.SetActive(true);
                    cell.transform.SetParent(transform);
                    cell.transform.localScale = Vector3.one;
                    _topics.Add(cell.GetComponent<MapTopicController>());
                }
            }
            else if(_topics.Count > newSize)
            {
                for(int i = newSize; i < _topics.Count; ++i)
                {
                    Destroy(_topics[i].gameObject);
                }
                // Destroy takes effect later in the frame, but the entries leave the list at once.
                _topics.RemoveRange(newSize, _topics.Count - newSize);
            }

            for (int i = 0; i < _topics.Count; ++i)
            {
                _topics[i].gameObject.name = "topic_container_" + (i + 1);
                // Restacks every item by index, so the third one sits at Z 0.3.
                _topics[i].transform.localPosition = new Vector3(0, 0, i * PACK_OFFSET_Z);
            }
        }

        private void InitTopics(Model.MapPackageModel package, int selected, bool topicWasFirstCompleted)
        {
            for (int i = 0; i < _topics.Count; ++i)
            {
                string id = package.TopicsList[i].Id;
                bool highlight = false;
                // The same next topic, found from the last opened topic, is looked up on every
                // pass.
                Model.MapTopicModel nextTopic = UnitySingleton<App>.Instance.MapModel.GetNextTopicInPackage(AppSettings.Instance.UserSettings.LastOpenedTopic);
                if (nextTopic != null && nextTopic.Id == id)
                {
                    // Highlighting needs a first completion and a next topic that is owned, not
                    // free, and ordered by topic.
                    if (topicWasFirstCompleted && !nextTopic.IsFree && nextTopic.IsOwned && nextTopic.IsOrderByTopic)
                    {
                        highlight = true;
                    }
                }

                _topics[i].Init(id, MapIconsData.Instance.GetTopicData(id).TopicIcon, highlight);
            }

            if(selected > -1)
            {
                // A selected index of -1 or lower means nothing is selected.
                _topics[selected].IsSelected = true;
            }
        }
        #endregion
    }
}
