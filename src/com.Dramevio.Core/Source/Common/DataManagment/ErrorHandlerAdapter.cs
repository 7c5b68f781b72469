using System;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;
using Dramevio.PreSchool.UI;

namespace Dramevio.Common.DataManagment
{
    /// <summary>
    /// Shows the game's connection-error dialog for a failed data load: Retry or Exit.
    /// </summary>
    public class ErrorHandlerAdapter
    {
        private static ErrorHandlerAdapter _instance;

        public static ErrorHandlerAdapter Instance
        {
            get { return _instance ?? (_instance = new ErrorHandlerAdapter()); }
        }

        public void HandleError(string error, DataErrorType errorType, Action onRetry, Action onExit)
        {
            Dialog.ShowTwoButtonDialog(
                LocalizationManager.GetString("talkingPetsUI", "network_error"),
                LocalizationManager.GetString("talkingPetsUI", "check_connection_message"),
                Dialog.WindowStyle.Red,
                Dialog.WindowIcon.SquareCloud,
                Dialog.ButtonType.Retry,
                Dialog.ButtonType.Exit,
                () =>
                {
                    App.Instance.WindowManager.HideWindow();
                    onRetry();
                },
                () =>
                {
                    App.Instance.WindowManager.HideWindow();
                    onExit();
                });
        }
    }
}
