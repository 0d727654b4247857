/*
 * Wraps one CameraModel and writes each change through to IStorageLocal. Setting RecordVideo, Name
 * or Address stores the whole camera, while setting RecordingGroups stores only the group list
 * keyed by camera id. On construction the groups are reloaded from storage by id, replacing
 * whatever the model held. CheckExistACS is a public, unstored mark that the list sync clears and
 * sets.
 */
using BWC.In.Car.Database;
using BWC.In.Car.Models;

namespace BWC.In.Car.Camera
{
    public class CameraControl
    {
        private readonly CameraModel _cameraSetting;

        private readonly IStorageLocal _storageLocal;

        /// <summary>
        /// Not written to storage; it lives only on this in-memory instance.
        /// </summary>
        public bool CheckExistACS = false;

        public CameraControl(CameraModel newCameraModel, IStorageLocal storageLocal)
        {
            _cameraSetting = newCameraModel;
            _storageLocal = storageLocal;
            LoadRecordingGroups();
        }

        public bool RecordVideo
        {
            get => _cameraSetting.RecordVideo;
            set
            {
                _cameraSetting.RecordVideo = value;
                UpdateCamera();
            }
        }

        public IEnumerable<String?> RecordingGroups
        {
            get => _cameraSetting.RecordingGroups;
            set
            {
                // ToList evaluates the incoming sequence once now, so a lazy query over the old
                // groups is not re-read later.
                _cameraSetting.RecordingGroups = value.ToList();
                UpdateRecordVideoGroups();
            }
        }

        public String? Name
        {
            get => _cameraSetting.CameraName;
            set
            {
                _cameraSetting.CameraName = value;
                UpdateCamera();
            }
        }

        public String? Address
        {
            get => _cameraSetting.Address;
            set
            {
                _cameraSetting.Address = value;
                UpdateCamera();
            }
        }

        public String? CameraId => _cameraSetting.CameraId;

        public String? MacAddress => _cameraSetting.MacAddress;

        public String? Model => _cameraSetting.Model;

        private void LoadRecordingGroups()
        {
            // Without an id there is no storage key, so the groups in the model are kept as given.
            if (_cameraSetting.CameraId == null) return;

            _cameraSetting.RecordingGroups = _storageLocal.LoadCameraGroups(_cameraSetting.CameraId);
        }

        public void SaveNewCameraSetting()
        {
            _storageLocal.AddCameraSetting(_cameraSetting);
        }

        public void DeleteCameraSetting()
        {
            _storageLocal.DeleteCameraSetting(_cameraSetting);
        }

        private void UpdateRecordVideoGroups()
        {
            // The group list is stored only when both an id and a list exist; otherwise the change
            // stays in memory.
            if (_cameraSetting.CameraId == null || _cameraSetting.RecordingGroups == null) return;
            _storageLocal.UpdateRecordVideoGroups(_cameraSetting.CameraId, _cameraSetting.RecordingGroups);
        }

        private void UpdateCamera()
        {
            _storageLocal.UpdateCamera(_cameraSetting);
        }
    }
}
