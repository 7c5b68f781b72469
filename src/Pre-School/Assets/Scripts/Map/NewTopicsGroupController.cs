/*
 * Lays out one map package's topics as pooled objects that fan out from a stacked pile into a row
 * and fold back into it. SetupTopicsForPackage must run first: it shrinks the group to the start
 * of its scale curve, resizes the pool to the package's topic count, stacks the objects along z
 * and initializes each topic's id, icon and selection. UnpackTopics then grows the group along the
 * curve while each topic runs its own staggered move coroutine into the row. PackTopics plays the
 * curve backward and sends the topics back into the stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Core;
using Dramevio.PreSchool.Model;

namespace Dramevio.PreSchool.Map
{
    public class NewTopicsGroupController : MonoBehaviour
    {
        #region public properties

        public List<NewMapTopicController> TopicsList
        {
            get
            {
                return _topics;
            }
        }

        #endregion

        #region constants
        private const float UNPACK_TIME = 0.4f;
        private const float PACK_OFFSET_Z = 0.15f;
        private const float UNPACKED_POS_Y = -9.66f;

        /// <summary>
        /// Row spacing on x between unpacked topics; NewSwipeCamera also reads it to work out where
        /// the camera stops over the selected topic.
        /// </summary>
        public readonly float UNPACK_OFFSET_X = 2.6f;
        #endregion

        #region serialized fields

        /// <summary>
        /// Pool of topic objects. Its first entry is the template cloned when a package needs more
        /// topics, so it must hold at least one entry before the pool grows.
        /// </summary>
        [SerializeField] List<NewMapTopicController> _topics = null;

        [SerializeField] AnimationCurve _topicMoveX = null;
        [SerializeField] AnimationCurve _topicMoveY = null;
        [SerializeField] AnimationCurve _topickUnpackMoveZ = null;
        [SerializeField] AnimationCurve _topicPackMoveZ = null;
        [SerializeField] AnimationCurve _topicsGroupScale = null;

        #endregion

        #region public methods

        public void SetupTopicsForPackage(MapPackageModel package, int selectedTopic, bool topicWasFirstCompleted)
		{
			float scale = _topicsGroupScale.Evaluate(0f);
			transform.localScale = new Vector3(scale, scale, scale);

			SetupPool(package.TopicsList.Count);
			InitTopics(package, selectedTopic, topicWasFirstCompleted);
		}

		public void UnpackTopics(bool force)
		{
			StartCoroutine(ScaleGroup(1, force));

			// Spreads the start times over UNPACK_TIME: with 4 topics, each starts 0.1 s after the
			// previous one.
			float timeOffset = UNPACK_TIME / _topics.Count;

			for (int i = 0; i < _topics.Count; i++)
			{
				// Target x is centred on index Count/2 using integer division: 5 topics land at
				// -5.2, -2.6, 0, 2.6, 5.2, and 4 topics at -5.2, -2.6, 0, 2.6.
				StartCoroutine(_topics[i].MoveUnpack(_topicMoveX, _topicMoveY, _topickUnpackMoveZ, (i - _topics.Count / 2) * UNPACK_OFFSET_X, UNPACKED_POS_Y, i * timeOffset, force));
			}
		}

		public void PackTopics()
		{
			StartCoroutine(ScaleGroup(-1, false));

			float timeOffset = UNPACK_TIME / _topics.Count;

			for (int i = 0; i < _topics.Count; i++)
			{
				// Each topic returns to x and y 0. The two z values are its own stack depth (index
				// times 0.15) and the mirrored depth counted from the other end of the stack.
				StartCoroutine(_topics[i].MovePack(_topicMoveX, _topicMoveY, _topicPackMoveZ, 0, 0, i * PACK_OFFSET_Z, (_topics.Count - 1 - i) * PACK_OFFSET_Z, i * timeOffset));
			}
		}

		#endregion

		#region private methods

		private IEnumerator ScaleGroup(int dest, bool force)
		{
            // Duration is the time of the curve's last key. Evaluation is clamped to it, so the
            // final frame lands exactly on the curve's end value.
            float scaleTime = _topicsGroupScale[_topicsGroupScale.length - 1].time;

            if (dest == 1)
			{
                // A forced unpack jumps straight to the end scale without yielding. Packing (dest
                // -1) has no such shortcut and always animates backward from the end to time 0.
                if (force)
                {
                    float scale = _topicsGroupScale.Evaluate(scaleTime);
                    transform.localScale = new Vector3(scale, scale, scale);
                }
                else
                {
                    float dt = 0f;
				    while (dt < scaleTime)
				    {
					    dt += Time.deltaTime;
					    float curveValue = _topicsGroupScale.Evaluate(Mathf.Min(dt, scaleTime));
					    transform.localScale = new Vector3(curveValue, curveValue, curveValue);
					    yield return null;
				    }
                }
			}
			else if (dest == -1)
			{
				float dt = scaleTime;
				while (dt > 0f)
				{
					dt -= Time.deltaTime;
					float curveValue = _topicsGroupScale.Evaluate(Mathf.Max(dt, 0f));
					transform.localScale = new Vector3(curveValue, curveValue, curveValue);
					yield return null;
				}
			}
			else
				throw new System.ArgumentException("wrong dest value");
		}

		private void SetupPool(int newSize)
		{
			// Grows by cloning the first entry under this transform, or shrinks by destroying the
			// surplus objects and removing them from the list, so afterwards the list length
			// equals newSize.
			if (_topics.Count < newSize)
			{
				int amountOfTopicsToAdd = newSize - _topics.Count;
				for (int i = 0; i < amountOfTopicsToAdd; i++)
				{
					GameObject topicGameObject = GameObject.Instantiate(_topics[0].gameObject) as GameObject;
					topicGameObject.SetActive(true);
					topicGameObject.transform.SetParent(transform);
                    topicGameObject.transform.localScale = Vector3.one;

					_topics.Add(topicGameObject.GetComponent<NewMapTopicController>());
				}
			}
			else if (_topics.Count > newSize)
			{
				for (int i = newSize; i < _topics.Count; i++)
				{
					Destroy(_topics[i].gameObject);
				}

				_topics.RemoveRange(newSize, _topics.Count - newSize);
			}

			//set names and z offsets
			for (int i = 0; i < _topics.Count; i++)
			{
				_topics[i].gameObject.name = "topic_container_" + (i + 1);
                _topics[i].transform.localPosition = new Vector3(0, 0, i * PACK_OFFSET_Z);
			}
		}

		private void InitTopics(MapPackageModel package, int selected, bool topicWasFirstCompleted)
		{
			for (int i = 0; i < _topics.Count; i++)
			{
				string topicId = package.TopicsList[i].Id;
			    // This lookup gives the same result on every iteration, so at most the topic with
			    // that id gets the dialog flag.
			    var firstUncompletedTopic = UnitySingleton<App>.Instance.MapModel.GetNextTopicInPackage(AppSettings.Instance.UserSettings.LastOpenedTopic);
			    bool showTransformDialog = false;

			    if (firstUncompletedTopic != null && firstUncompletedTopic.Id == topicId)
			    {
			        // The transform dialog is flagged only right after a first-time completion,
			        // and only when the next topic is owned, not free and ordered by topic.
			        if (topicWasFirstCompleted && !firstUncompletedTopic.IsFree && firstUncompletedTopic.IsOwned && firstUncompletedTopic.IsOrderByTopic)
			        {
			            showTransformDialog = true;
			        }
			    }

				_topics[i].Init(topicId, MapIconsData.Instance.GetTopicData(topicId).TopicIcon, showTransformDialog);
			}
            
            if (selected > -1)
            {
                _topics[selected].IsSelected = true;
			}
		}

		#endregion
	}
}
