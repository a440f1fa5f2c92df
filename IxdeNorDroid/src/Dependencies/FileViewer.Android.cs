/*
 * Opens a local file in another app chosen by the system, using the MIME type taken from the
 * file's extension. It returns false when no app can handle the intent.
 */
using System;
using Android.App;
using Android.Content;
using Uri = Android.Net.Uri;
using Android.Webkit;
using Java.IO;
using AndroidX.Core.Content;

namespace IxdeNor.Droid.Dependencies
{
    public class FileViewer : IxdeNor.Dependencies.FileViewer
    {
        public override bool ViewFile(string filePath)
        {
            var file = new File(filePath);
            var uri = Uri.FromFile(file);
            // The extension comes from the file URI and is lower-cased; an unknown extension gives
            // a null MIME type.
            var extension = MimeTypeMap.GetFileExtensionFromUrl((string)uri).ToLower();
            var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

            Context context = Application.Context;

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
            {
                // fixes System.Android.OS.FileUriExposedException
                // see https://cloud.google.com/blog/topics/developers-practitioners/fileprovider-and-why-filefromfile-fails
                uri = FileProvider.GetUriForFile(context, context.PackageName + ".provider", file);
            }

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, mimeType);
            // GrantReadUriPermission lets the receiving app read the content URI, and NewTask is
            // needed because the application context starts the activity.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument | ActivityFlags.GrantReadUriPermission);

            try
            {
                context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // No app handles this data and type, so false is returned instead of an exception
                // being thrown.
                return false;
            }
            return true;
        }
    }
}
