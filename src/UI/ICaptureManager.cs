/*
 * Camera and media contract: start a capture session, place its live preview, switch cameras, save
 * photos or recordings under a project data path, pick media, and hand images, PDFs or folders to
 * external apps.
 */
namespace UI{
    public interface ICaptureManager{

        void  StartCaptureSession();
          
        void  StopCaptureSession();

        void  SetLivePreviewPosition( int x, int y,  int width,  int height);

        void  ToggleFrontBackCamera();

        void  CaptureImage(string projectDataPath);

        void  StartRecording(string projectDataPath);

        void  StopRecording(string projectDataPath);

        void  ShowVideoPicker(string projectDataPath);

        void  ShowImagePicker(string projectDataPath);

        void  ShowMediaPicker(string projectDataPath);

        void  SendImageToSharedLocation( string path);

        void PresentPDFToExternalApp(string pdfSavePath);

        void PresentImageToExternalApp(string imageSavePath);

	    void OpenDirectoryInExternalApp(string directoryPath);
    }
}
