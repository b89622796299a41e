/*
 * View model of the open-calculation dialog: the stored connection profiles, the one picked, and
 * the task headers that findTasks lists for its login, loaded in the background while IsBusy is set.
 * A failed load leaves the list empty and puts the reason into LoadError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;

using SelviRex.AudanetServiceReference;
using SelviRex.Commands;
using SelviRex.Models;

namespace SelviRex.ViewModels
{
    /// <summary>
    /// The command starts LoadAudanetTaskHeadersAsync. That method resets the list and the error on
    /// the calling thread, then runs the SOAP call and XML parsing of _findTasks on a pool thread.
    /// Finally it fills Items and stores the login that was used. IsBusy is set from just before
    /// that call until it ends or fails.
    /// </summary>
    public class OpenCalculationViewModel : ViewModelBase
    {
        public OpenCalculationViewModel()
        {
            this.AudanetTaskHeaders = new AudanetTaskHeaderModel();
        }

        public List<ConnectionSettingsData> ConnectionSettings
        {
            // The list is read through the shared singleton on each get and is not kept in this
            // view model.
            get { return ConnectionSettingsSingleton.Instance.ConnectionSettings; }
        }

        public AudanetTaskHeaderModel AudanetTaskHeaders { get; private set; }

        private ConnectionSettingsData _SelectedConnectionSettings;
        public ConnectionSettingsData SelectedConnectionSettings
        {
            get { return _SelectedConnectionSettings; }
            set
            {
                if (value != _SelectedConnectionSettings)
                {
                    _SelectedConnectionSettings = value;
                    this.OnPropertyChanged("SelectedConnectionSettings");
                }
            }
        }

        private bool _IsBusy;
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                if (value != _IsBusy)
                {
                    _IsBusy = value;
                    this.OnPropertyChanged("IsBusy");
                }
            }
        }

        private string _LoadError;
        public string LoadError
        {
            get { return _LoadError; }
            set
            {
                if (value != _LoadError)
                {
                    _LoadError = value;
                    this.OnPropertyChanged("LoadError");
                }
            }
        }

        private ICommand _LoadAudanetTaskHeaders;
        public ICommand LoadAudanetTaskHeaders
        {
            get
            {
                // The command is created on first read and then reused, so bindings get the same
                // object. Its async lambda becomes an async void action, and the awaited method
                // catches failures of the service call itself.
                return this._LoadAudanetTaskHeaders
                    ?? (this._LoadAudanetTaskHeaders = new DelegateCommand(async () =>
                    {
                        await this.LoadAudanetTaskHeadersAsync();
                    }));
            }
        }

        public async Task LoadAudanetTaskHeadersAsync()
        {
            // Clearing comes before the null check, so with no profile picked the list ends up
            // empty and any old error is gone.
            this.AudanetTaskHeaders.Items.Clear();
            this.AudanetTaskHeaders.Current = null;
            this.LoadError = null;

            if (this.SelectedConnectionSettings == null)
            {
                return;
            }

            // The login and password are read here, before Task.Run, so the background thread
            // works only on these two strings and never touches the view model.
            string loginId = this.SelectedConnectionSettings.UserName;
            string password = this.SelectedConnectionSettings.UserPassword;

            this.IsBusy = true;
            try
            {
                // When the load starts on the UI thread, the code after this await resumes there,
                // so it can add to the bound collection.
                List<AudanetTaskHeader> headers = await Task.Run(() => _findTasks(loginId, password));
                foreach (AudanetTaskHeader header in headers)
                {
                    this.AudanetTaskHeaders.Items.Add(header);
                }

                // The login is stored only after the headers arrive, so getTask later uses the
                // login the listed tasks came from.
                this.AudanetTaskHeaders.LoginId = loginId;
                this.AudanetTaskHeaders.Password = password;
            }
            catch (Exception ex)
            {
                // A SOAP fault from the server arrives here with the server's fault text in its
                // message.
                this.LoadError = ex.Message;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private static List<AudanetTaskHeader> _findTasks(string loginId, string password)
        {
            TaskServicePortClient client = new TaskServicePortClient();
            B2BRequest request = new B2BRequest();
            request.parameter = new B2BParameter[]
            {
                new B2BParameter { name = "loginId", value = loginId },
                new B2BParameter { name = "password", value = password }
            };

            // The anyType payload arrives as XmlNode[]. The first node is taken as the root, and
            // its direct TaskHeader children in the SAXIF namespace become the rows.
            XmlNode[] xmlNodes = (XmlNode[])client.findTasks(request).payload;
            client.Close();

            XNamespace xNs = @"http://www.garvidor.com/SAXIF";
            // A missing child element gives null through the string cast instead of failing.
            return XElement.Parse(xmlNodes[0].OuterXml).Elements(xNs + "TaskHeader")
                .Select(x => new AudanetTaskHeader
                {
                    TaskId = (string)x.Element(xNs + "TaskId"),
                    PlateNumber = (string)x.Element(xNs + "PlateNumber"),
                    ManufacturerName = (string)x.Element(xNs + "ManufacturerName"),
                    ModelName = (string)x.Element(xNs + "ModelName")
                }).ToList();
        }
    }
}
