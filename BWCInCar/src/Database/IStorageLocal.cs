/*
 * Local storage for camera settings, app settings and per-camera recording groups. Camera and app
 * setting writes report success as a bool, while updating recording groups returns nothing.
 */
using BWC.In.Car.Models;

namespace BWC.In.Car.Database
{
    public interface IStorageLocal
    {
        public bool AddCameraSetting(CameraModel camera);
        
        public bool DeleteCameraSetting(CameraModel camera);
        
        public AppSettingModel LoadAppSetting();
        
        public List<CameraModel> LoadCameraList();
        
        public bool SaveAppSetting(AppSettingModel appSetting);
        
        public bool UpdateCamera(CameraModel camera);
       
        public List<string> LoadCameraGroups(string cameraId);

        public void UpdateRecordVideoGroups(string cameraId, List<string> recordingGroups);
    }
}
