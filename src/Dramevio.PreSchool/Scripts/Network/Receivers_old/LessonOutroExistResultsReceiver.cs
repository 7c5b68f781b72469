using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.PreSchool.Network {
    public class LessonOutroExistResultsReceiver : SyncReceiver {
        LessonOutroExistResultsRequest _request;
        readonly string _topicId;

        public LessonOutroExistResultsReceiver(string topicId) {
            _topicId = topicId;
            _request = new LessonOutroExistResultsRequest(App.Instance.MapModel.GetLessonsForTopic(topicId));
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal() {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response) {
            if (_request.Result == null) {
                FireOnReceive(false, string.Empty);
                return;
            }
            foreach (var lesson in App.Instance.MapModel.GetTopic(_topicId).Lessons) {
                bool exists;
                lesson.isOutroResultsExists = _request.Result.lessonOutroExistResults.TryGetValue(lesson.Id, out exists) && exists;
            }
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response) {
            FireOnReceive(false, sender.Error);
        }
    }
}
