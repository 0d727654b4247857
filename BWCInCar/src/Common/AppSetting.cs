using BWC.In.Car.Bluetooth;
using BWC.In.Car.Database;
using BWC.In.Car.Models;
using System;
using System.Linq;

namespace BWC.In.Car.Common
{
    /// <summary>
    /// Access AppSetting from storage load on service start up.
    /// </summary>
    public class AppSetting
    {
        /// <summary>
        /// String to represent system's UUID
        /// </summary>
        public string systemUUID
        {
            get { return _setting.systemUUID ?? ""; }
            set
            {
                _setting.systemUUID = value;
                _storageLocal.SaveAppSetting(_setting);
            }
        }

        /// <summary>
        /// bool to represent if badTimeflag is enabled.
        /// </summary>
        public bool IsBadTimeFlagOn
        {
            get
            {
                LoadSetting();
                return _setting.isBadTimeFlagOn;
            }
            set
            {
                _setting.isBadTimeFlagOn = value;
                _storageLocal.SaveAppSetting(_setting);
                BluetoothHelper.BadTimeFlag = Convert.ToByte(value);
            }
        }

        /// <summary>
        /// Selected machine.
        /// </summary>
        public MachineTemplateModel selectedMachine;

        private AppSettingModel _setting;
        private MachineControl _machineControl;
        private IStorageLocal _storageLocal;

        /// <summary>
        /// Initialize software with storage and machineControl
        /// </summary>
        /// <param name="storageLocal"></param>
        /// <param name="machineControl"></param>
        public AppSetting(IStorageLocal storageLocal, MachineControl machineControl)
        {
            _storageLocal = storageLocal;
            _machineControl = machineControl;
            _setting = new AppSettingModel();

            LoadSetting();

            selectedMachine = _machineControl.MachineList.Find(x => x.Id == _setting.machineId) ?? _machineControl.MachineList.First();

            BluetoothHelper.BadTimeFlag = Convert.ToByte(_setting.isBadTimeFlagOn);
        }

        private void LoadSetting()
        {
            AppSettingModel? res = _storageLocal.LoadAppSetting();
            if (res != null)
            {
                _setting = res;
            }
        }

        /// <summary>
        /// Allow changing selected machine, update storage and local instance variable.
        /// </summary>
        /// <param name="newSelectedMachine"></param>
        public void SetSelectedMachine(MachineTemplateModel newSelectedMachine)
        {
            _setting.machineId = newSelectedMachine.Id;
            selectedMachine = newSelectedMachine;
            _storageLocal.SaveAppSetting(_setting);
        }

    }
}
