/*
 * Keeps an in-memory list of CameraControl objects, built from storage at construction and synced
 * with the cameras ACS reports. UpdateCameraList marks every camera unseen. For each ACS camera it
 * finds a match by id, or creates and saves a new one. It then copies any changed name or address,
 * which each CameraControl setter stores, and marks the camera seen. Cameras still unseen are
 * cleared of groups, deleted from storage and dropped from the list. The other methods query or
 * edit RecordingGroups and RecordVideo across the list.
 */
using BWC.In.Car.Communication;
using BWC.In.Car.Communication.Model;
using BWC.In.Car.Database;
using BWC.In.Car.Models;

namespace BWC.In.Car.Camera
{
    public class CameraListService
    {
        public List<CameraControl> cameraList;

        private IStorageLocal _storageLocal;
        private IAcsCommunicationService _acsService;

        public CameraListService(IStorageLocal storageLocal, IAcsCommunicationService acsService)
        {
            _storageLocal = storageLocal;
            _acsService = acsService;
            var camerasModelList = _storageLocal.LoadCameraList();
            cameraList = new List<CameraControl>();

            foreach (var camera in camerasModelList)
            {
                cameraList.Add(new CameraControl(camera, _storageLocal));
            }
        }

        public async Task UpdateCameraList(CancellationToken ct)
        {
            List<GetCamera>? cameras = await _acsService.GetCamerasAsync(ct);
            // A null reply leaves the list untouched, so a failed fetch does not delete every
            // camera.
            if (cameras == null) return;

            cameraList.ForEach(c => c.CheckExistACS = false);

            foreach (GetCamera camera in cameras)
            {
                var existedCamera = cameraList.Find(item => item.CameraId == camera.CameraId.Id);

                if (existedCamera == null)
                {
                    var newCameraModel = new CameraModel()
                    {
                        CameraId = camera.CameraId.Id,
                        CameraName = camera.Properties.Name,
                        Model = camera.Properties.Model,
                        Address = camera.Properties.MacAddress,
                        MacAddress = camera.Properties.MacAddress,
                        RecordVideo = false
                    };
                    existedCamera = new CameraControl(newCameraModel, _storageLocal);
                    cameraList.Add(existedCamera);
                    // Saved right after creation so the Name and Address setters below update an
                    // existing stored row.
                    existedCamera.SaveNewCameraSetting();
                }

                // Compared first because each setter writes to storage; unchanged values cause no
                // write.
                if (existedCamera.Name != camera.Properties.Name)
                {
                    existedCamera.Name = camera.Properties.Name;
                }

                if (existedCamera.Address != camera.Properties.MacAddress)
                {
                    existedCamera.Address = camera.Properties.MacAddress;
                }

                existedCamera.CheckExistACS = true;
            }

            // FindAll copies the matches into a new list, so removing from cameraList in the loop
            // below does not alter the collection being enumerated.
            var deletedCameras = cameraList.FindAll(c => c.CheckExistACS == false);

            foreach (var deletedCamera in deletedCameras)
            {
                // Assigning an empty list goes through the setter, which stores the cleared groups
                // before the camera row is deleted.
                deletedCamera.RecordingGroups = [];
                deletedCamera.DeleteCameraSetting();
                cameraList.Remove(deletedCamera);
            }
        }

        public void RemoveCamerasFromGroup(string actionId)
        {
            var camerasWithActionId = cameraList.Where(x => x.RecordingGroups.Contains(actionId));
            foreach (var camera in camerasWithActionId)
            {
                // The setter materializes this filter, so the stored list no longer contains
                // actionId.
                camera.RecordingGroups = camera.RecordingGroups.Where(x => x != actionId);
                _storageLocal.UpdateRecordVideoGroups(camera.CameraId, camera.RecordingGroups.ToList());
            }
        }

        public List<string?> GetEnableRecordCameras()
        {
            // Ids of cameras with RecordVideo set; unlike GetCameraIdsByGroup, null ids are not
            // filtered out.
            return cameraList.Where(x => x.RecordVideo == true).Select(x => x.CameraId).ToList();
        }

        public List<string?> GetCameraIdsByGroup(string groupId)
        {
            return cameraList.Where(x => x.RecordingGroups.Contains(groupId) && x.CameraId != null).Select(x => x.CameraId).ToList();
        }
    }
}
