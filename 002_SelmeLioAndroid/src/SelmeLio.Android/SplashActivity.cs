/*
 * Launcher activity that immediately starts MainActivity and, being NoHistory, leaves the back
 * stack. It also holds two APK download paths. DownloadApk blocks while copying a fixed URL into
 * local app data. runUpdateAsync shows a progress dialog and starts a WebClient download. The
 * WebClient's events update that dialog and, on success, open the package installer.
 * runUpdateAsync must run first, because it creates the dialog that both handlers use.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using Xamarin.Essentials;
using AndroidX.Core.Content;

namespace SelmeLio.Droid
{
    [Activity(Label = "掌上新营口",
        MainLauncher = true,
        Icon = "@mipmap/icon",
        NoHistory = true,
        Theme = "@style/SplashTheme"
        )]
    public class SplashActivity : Android.App.Activity
    {
        /// <summary>
        /// Created by runUpdateAsync and used by both WebClient handlers, which assume it is
        /// already set.
        /// </summary>
        [Obsolete]
        ProgressDialog pg;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
        }
        public void DownloadApk()
        {
            string downloadFileName = "selmelio.apk";
            string apkPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), downloadFileName);
            string downloadUrl = "https://updates.example/selmelio2.1.26.apk";
            // If a file with this name already exists, nothing is downloaded, so an earlier or
            // partial file is not replaced here.
            if (!(System.IO.File.Exists(apkPath)))
            {
                var request = WebRequest.Create(downloadUrl);
                // GetResponse and CopyTo block the calling thread until the whole file has been
                // written.
                var response = (HttpWebResponse)request.GetResponse();
                var responseStream = response.GetResponseStream();
                using (var fileStream = File.Create(apkPath))
                {
                    responseStream.CopyTo(fileStream);
                }
            }
        }
        [Obsolete]
        public void runUpdateAsync()
        {
            pg = new ProgressDialog(this);
            pg.SetTitle("文件下载中...");
            pg.Max = 100;
            // A maximum of 100 matches ProgressPercentage, which the progress handler copies in
            // unchanged.
            pg.SetCancelable(false);
            pg.SetProgressStyle(ProgressDialogStyle.Horizontal);
            pg.Show();
            // The try covers only starting the download; errors during the transfer arrive later
            // through DownloadFileCompleted.
            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                //绑定事件
                client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                //文件保存路径
                var SavePath = FileSystem.AppDataDirectory;
                // Builds AppDataDirectory/<package>.apk, for example ending in /a.b.apk for
                // package a.b. The completion handler rebuilds this same path, so both formats
                // must stay in step.
                var downloadFile = string.Format("{0}/{1}{2}", SavePath, PackageName, ".apk");
                //开始下载安装包
                client.DownloadFileAsync(new System.Uri("https://updates.example/selmelio2.1.26.apk"), downloadFile);
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "更新异常:" + ex.Message, ToastLength.Long).Show();
            }
        }
        [Obsolete]
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            pg.Progress = e.ProgressPercentage;
        }
        [Obsolete]
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Installs only when there is no error and no user token; the two-argument
            // DownloadFileAsync passes no token.
            if (e.UserState == null && e.Error == null)
            {
                //安装apk
                var s = FileSystem.AppDataDirectory;
                var f = string.Format("{0}/{1}{2}", s, PackageName, ".apk");
                Java.IO.File file = new Java.IO.File(f);
                Intent install = new Intent(Intent.ActionView);
                install.SetFlags(ActivityFlags.NewTask);
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    //这部分需要特殊处理，因为从Android 24开始，不能直接通过它提供apk文件的实际路径，而是使用FileProvider机制。
                    install.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
                    // The authority must match a configured FileProvider, or GetUriForFile throws.
                    Android.Net.Uri photoURI = FileProvider.GetUriForFile(this, this.PackageName + ".fileprovider", file);
                     install.SetDataAndType(photoURI, "application/vnd.android.package-archive");
                   
                }
                else
                {
                     install.SetDataAndType(Android.Net.Uri.FromFile(file), "application/vnd.android.package-archive");
                }
                 this.StartActivity(install);
            }

            if (e.Error != null)
            {
                Toast.MakeText(this, "更新异常:" + e.Error.Message, ToastLength.Long).Show();
            }
            // The dialog is dismissed on every completion, whether it succeeded or failed.
            pg.Dismiss();
        }

    }
}
