// Stand-in for Xamarin.Essentials (its netstandard build throws here): photo and video pickers. This machine
// has no gallery or camera, so each picker comes back as dismissed (null).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class MediaPickerOptions
    {
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Dismissed("photo picker");

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Dismissed("camera");

        public static Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Dismissed("video picker");

        public static Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Dismissed("video camera");

        static Task<FileResult> Dismissed(string picker)
        {
            System.Console.WriteLine($"[media] {picker}: nothing to pick on this machine");
            return Task.FromResult<FileResult>(null);
        }
    }
}
