/*
 * Backs the device-selection dialog with a list of the devices the shared CommonServices instance
 * reports; the list is filled once on construction and again by the refresh command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shell.Infrastructure;

namespace Thorlabs.Device.Shell.ViewModel
{
    public class SelectDeviceWindowViewModel : BindableBase
    {
        private CommonServices commonServices = CommonServices.GetInstance();
        private ObservableCollection<DeviceDetail> deviceDetailList;
        private IReadOnlyList<DeviceDetail> tempDeviceDetailList;
        public SelectDeviceWindowViewModel()
        {
            RefreshCommand = new DelegateCommand(RefreshCommandExecute);
            ConfirmCommand = new DelegateCommand<string>(ConfirmCommandExecute);
            RefreshCommandExecute();
        }

        public ICommand RefreshCommand { get; set; }
        public ICommand ConfirmCommand { get; set; }

        public ObservableCollection<DeviceDetail> DeviceDetailList
        {
            get
            {
                return deviceDetailList;
            }

            set
            {
                SetProperty(ref deviceDetailList, value);
            }
        }

        private void RefreshCommandExecute()
        {
            tempDeviceDetailList = commonServices.GetAllDevicesDetailList();
            // Each entry's Clone() goes into a fresh collection that replaces the old one. Because
            // the field is set directly, the change notification is raised by hand so the view
            // picks up the new list.
            deviceDetailList = new ObservableCollection<DeviceDetail>(tempDeviceDetailList.Select(d => d.Clone()));
            this.OnPropertyChanged("DeviceDetailList");
        }

        private void ConfirmCommandExecute(string sn)
        {
            int total = deviceDetailList.Count;
        }
    }
}
