/*
 * Lets the user pick up to two .mxd files, left and right, and copies them into the devices
 * folder. The browse commands fill the two paths through the picker delegate passed in by the
 * view. Upload creates the target folder if it is missing, copies the right file and then the left
 * one, and closes the view.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Golf.Bl.Apps.Stores;
using Golf.Core;

namespace Golf.Views.UploadMxd
{
    public class UploadMxdViewModel : BaseViewModel
    {
        private string _sourceLeft;
        public string SourceLeft
        {
            get => _sourceLeft;
            set => SetProperty(ref _sourceLeft, value);
        }

        private string _sourceRight;
        public string SourceRight
        {
            get => _sourceRight;
            set => SetProperty(ref _sourceRight, value);
        }
        public ICommand UploadCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand BrowseCommand { get; set; }
        public ICommand BrowseCommand2 { get; set; }
        public Visibility UploadVisible { get; set; }

        public UploadMxdViewModel(Func<string> openFileFunc)
        {
            var isHitman = BrisaVo.App.Di.Get<IAppCurrent>().Type == AppCurrentType.Hitman;
            // Visibility is set once here and is a plain property without change notification, so
            // it does not update later.
            UploadVisible = isHitman ? Visibility.Visible : Visibility.Hidden;
            UploadCommand = new Command(UploadMxdFile);
            CancelCommand = new Command( () => {
                SourceLeft = string.Empty;
                SourceRight = string.Empty;
                CloseView();
            });
            BrowseCommand = new Command( () =>
            {
                SourceRight = openFileFunc();
            });
            BrowseCommand2 = new Command(() =>
            {
                SourceLeft = openFileFunc();
            });
        }

        void UploadMxdFile()
        {
            var targetFolder = BrisaVo.App.Di.Get<Golf.Model.Io.IFolder>().GetDevices();
            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }
            CopyMxd(targetFolder, SourceRight);
            CopyMxd(targetFolder, SourceLeft);
            CloseView();
        }

        void CopyMxd(string targetFolder, string path)
        {
            // A path is copied only if it exists, ends in .mxd in any letter case (for example
            // PLAN.MXD), and no file of that name is already in the target, so existing files are
            // never overwritten. An empty path left by a cancelled browse fails the first check.
            if (!File.Exists(path)) return;
            var info = new FileInfo(path);
            if (!info.Extension.Equals(".mxd", StringComparison.InvariantCultureIgnoreCase)) return;
            if (File.Exists(targetFolder + "\\" + info.Name)) return;
            info.CopyTo(targetFolder + "\\" + info.Name);
        }
    }
}
