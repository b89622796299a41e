/*
 * Drives the main window: it loads a damage calculation from a SOAP task service through a modal
 * picker dialog, parses the returned XML payload into Vehicle and Calculation objects, and on
 * export maps the selected calculation into an AutoTaxModel that is written to an XML file. Shared
 * state is CalculationModel (Items, Current, VehicleInfo), the SGNs dictionary, and AutoTaxOutput,
 * which each export rebuilds. The constructor must fill SGNs before any import, because spare-part
 * parsing looks up each PartSGN there. Export needs CalculationModel.Current, which an import sets
 * by itself only when exactly one calculation is held. Every bindable setter raises a notification
 * only when the value really changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows;
using System.Xml.Linq;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.IO;


using SelviRex.Commands;
using SelviRex.Models;
using SelviRex.Views;
using SelviRex.AudanetServiceReference;

namespace SelviRex.ViewModels
{
    /// <summary>
    /// OnPropertyChanged, which each setter below calls, comes from ViewModelBase; commands are
    /// DelegateCommand instances that wrap private methods of this class.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds every imported Calculation in Items, the selected one in Current, and one
        /// VehicleInfo shared by all of them. It is created once in the constructor and then only
        /// changed in place. It has an auto-property setter, so changes inside it reach bindings
        /// only through explicit OnPropertyChanged("CalculationModel") calls.
        /// </summary>
        public CalculationModel CalculationModel { get; set; }
        /// <summary>
        /// The header picked in the open dialog; its TaskId is what the server request asks for.
        /// Closing a calculation does not clear it.
        /// </summary>
        public AudanetTaskHeader CurrentAudanetTaskHeader { get; set; }

        /// <summary>
        /// A public field rather than a notifying property, so bindings are not told when it is
        /// replaced; _prepareAutoTaxModel assigns a fresh instance on each export before it is
        /// serialized.
        /// </summary>
        public SelviRex.Models.AutoTaxModel AutoTaxOutput;
        
        // pomocna dictionary ku ktorej pre vstupny SGN pridam technicku jednotku
        private Dictionary<string, string> SGNs;

        /// <summary>
        /// Backing field; true from the moment the load command starts until the dialog is
        /// cancelled, no header is chosen, or parsing ends.
        /// </summary>
        private bool _CalculationImporting;
        public bool CalculationImporting
        {
            get { return _CalculationImporting; }
            set
            {
                // The equality guard keeps repeated assignments of the same value from raising
                // extra PropertyChanged events, for example the false assignments in the
                // constructor, which match the field's default.
                if (value != _CalculationImporting)
                {
                    _CalculationImporting = value;
                    this.OnPropertyChanged("CalculationImporting");
                }
            }
        }

        private string _ActualTask;
        /// <summary>
        /// Holds the inner XML of the first payload node returned by the task service; it is
        /// assigned before parsing starts, so it already holds the raw text when
        /// _importAudanetCalculation runs.
        /// </summary>
        public string ActualTask
        {
            get { return _ActualTask; }
            set
            {
                if (value != _ActualTask)
                {
                    _ActualTask = value;
                    this.OnPropertyChanged("ActualTask");
                }
            }
        }
        
        private double _TotalSum;
        /// <summary>
        /// The guard compares doubles exactly, so 0.1 + 0.2 counts as a change from 0.3, and NaN
        /// never equals itself, so assigning NaN raises PropertyChanged every time.
        /// </summary>
        public double TotalSum
        {
            get { return _TotalSum; }
            set
            {
                if (value != _TotalSum)
                {
                    _TotalSum = value;
                    this.OnPropertyChanged("TotalSum");
                }
            }
        }

        private bool _CalculationLoaded;
        /// <summary>
        /// Set true after each parsed calculation is added and false by the close command; nothing
        /// here sets it from the count of Items.
        /// </summary>
        public bool CalculationLoaded
        {
            get { return _CalculationLoaded; }
            set
            {
                if (value != _CalculationLoaded)
                {
                    _CalculationLoaded = value;
                    this.OnPropertyChanged("CalculationLoaded");
                }
            }
        }

        private bool _showDesktopHelp;
        /// <summary>
        /// True when no connection settings rows exist, so the window can show its help panel; a
        /// successful import or a non-empty settings reload turns it off.
        /// </summary>
        public bool ShowDesktopHelp
        {
            get { return _showDesktopHelp; }
            set
            {
                if (value != _showDesktopHelp)
                {
                    _showDesktopHelp = value;
                    this.OnPropertyChanged("ShowDesktopHelp");
                }
            }
        }


        /// <summary>
        /// Order matters: connection settings are loaded into the shared singleton first, then the
        /// SGN dictionary is created and filled. If Data\SGNList.xml cannot be opened, or it lists
        /// the same SGN twice (Dictionary.Add throws ArgumentException on a duplicate key), the
        /// constructor throws and no view model is built.
        /// </summary>
        public MainViewModel()
        {
            // The backing fields already default to false, so these false assignments raise no
            // notification. They only state the starting values.
            this.CalculationImporting = false;
            this.CalculationModel = new CalculationModel();
            this.AutoTaxOutput = new AutoTaxModel();

            this.CalculationLoaded = false;
            this.ShowDesktopHelp = false;

            // nacitanie a pripradne zobrazenie pomocneho okna
            ConnectionSettings connSettings = new ConnectionSettings();
            // ConnectionSettingsSingleton.Instance is the shared place other code reads the
            // settings from; this replaces its list with whatever GetRows returns now.
            ConnectionSettingsSingleton.Instance.ConnectionSettings = connSettings.GetRows();

            // With zero rows the help panel is shown; there is no else branch because
            // ShowDesktopHelp was just set to false.
            if (ConnectionSettingsSingleton.Instance.ConnectionSettings.Count == 0)
            {
                this.ShowDesktopHelp = true;
            }

            // naplnenie dicitonary s priradenou technickou jednotkou
            this.SGNs = new Dictionary<string, string>();
            // Must run after the dictionary is created on the line above, because _fillSGNList
            // adds to this.SGNs and would throw NullReferenceException on a null field.
            this._fillSGNList();
            
        }

        #region ICommands

        /// <summary>
        /// Cached so the binding engine gets the same command instance each time the property is
        /// read.
        /// </summary>
        private ICommand exitCommand;
        public ICommand ExitCommand
        {
            get
            {
                if (exitCommand == null)
                {
                    // Created on first access only; later reads return this same instance.
                    exitCommand = new DelegateCommand(this.Exit);
                }
                return exitCommand;
            }
        }

        private void Exit()
        {
            // Ends the WPF application; open dialogs and unsaved state are not checked first.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The four commands below use the ?? form of lazy creation: the first read assigns the
        /// field inside the expression and returns it, and later reads return the stored instance.
        /// </summary>
        private ICommand _LoadAudanetCalculations;
        public ICommand LoadAudanetCalculations
        {
            get
            {
                return this._LoadAudanetCalculations
                    ?? (this._LoadAudanetCalculations = new DelegateCommand(() =>
                    {
                        // The whole load runs synchronously on the UI thread, including the web
                        // service call made after the dialog closes.
                        this._loadAudanetCalculationsFromServer();
                    }));
            }
        }

        private ICommand _ExportCalculation;
        public ICommand ExportCalculation
        {
            get
            {
                return this._ExportCalculation
                    ?? (this._ExportCalculation = new DelegateCommand(() =>
                    {
                        // Export dereferences CalculationModel.Current, so a calculation must be
                        // selected first; with none selected this command throws
                        // NullReferenceException.
                        this._exportCalculation();
                    }));
            }
        }

        private ICommand _CloseCalculation;
        public ICommand CloseCalculation
        {
            get
            {
                return this._CloseCalculation
                    ?? (this._CloseCalculation = new DelegateCommand(() =>
                    {
                        // Clears the imported calculations but leaves VehicleInfo and the current
                        // task header in place.
                        this._closeCurrentCalculation();
                    }));
            }
        }

        private ICommand _ConnectionSettings;
        public ICommand ConnectionSettings
        {
            get
            {
                return this._ConnectionSettings
                    ?? (this._ConnectionSettings = new DelegateCommand(() =>
                    {
                        // Reloads the settings list only if the settings dialog was confirmed.
                        this._SetConnectionSettings();
                    }));
            }
        }

        #endregion ICommands


        /// <summary>
        /// Shows the task picker dialog and, if it is confirmed with a header selected, imports
        /// that task using the credentials typed in the dialog. Every path that stops before the
        /// import resets CalculationImporting, and the import path resets it at the end of parsing.
        /// </summary>
        private void _loadAudanetCalculationsFromServer()
        {
            // Set before the modal dialog opens so bound UI can show the busy state for the whole
            // load.
            this.CalculationImporting = true;

            // The dialog gets a fresh OpenCalculationViewModel each time, so no selection or
            // credentials carry over from an earlier load.
            var window = new OpenCalculationViewRibbon();
            window.DataContext = new OpenCalculationViewModel();
            // ShowDialog returns bool?; only an explicit true continues, and false or null (window
            // closed) goes to the else branch.
            var result = window.ShowDialog();

            if (result == true)
            {
                // The DataContext was set to an OpenCalculationViewModel two lines above, so the
                // as cast yields that object; Current is the header the user selected and may be
                // null.
                this.CurrentAudanetTaskHeader = (window.DataContext as OpenCalculationViewModel).AudanetTaskHeaders.Current;

                // The login and password typed into the dialog are read here and passed straight
                // into the request parameters.
                string loginId = (window.DataContext as OpenCalculationViewModel).AudanetTaskHeaders.LoginId;
                string password = (window.DataContext as OpenCalculationViewModel).AudanetTaskHeaders.Password;

                // A confirmed dialog with no selected header imports nothing and just clears the
                // busy flag.
                if (this.CurrentAudanetTaskHeader != null)
                {
                    // CalculationImporting stays true here; _importAudanetCalculation resets it
                    // after parsing.
                    this._importAudanetCalculationFromServer(this.CurrentAudanetTaskHeader.TaskId, loginId, password);
                }
                else
                {
                    // No header selected, so there is nothing to import.
                    this.CalculationImporting = false;
                }

            }
            else
            {
                // Dialog cancelled or closed.
                this.CalculationImporting = false;
            }

        }

        /// <summary>
        /// Requests one task from the service, takes the first node of the XML payload, parses it
        /// into CalculationModel, and auto-selects the result when it is the only calculation held.
        /// An empty or null taskId makes the method return without any request.
        /// </summary>
        private void _importAudanetCalculationFromServer(string taskId, string loginId, string password)
        {
            if (!String.IsNullOrEmpty(taskId))
            {
                // A new proxy per call, configured from the application's client endpoint
                // configuration.
                TaskServicePortClient client = new TaskServicePortClient();
                B2BRequest request = new B2BRequest();

                // The request carries exactly four named string parameters; each slot must be
                // filled before the array is assigned to the request.
                B2BParameter[] parameters = new B2BParameter[4];

                parameters[0] = new B2BParameter();
                parameters[0].name = "loginId";
                parameters[0].value = loginId;

                parameters[1] = new B2BParameter();
                parameters[1].name = "password";
                parameters[1].value = password;

                parameters[2] = new B2BParameter();
                parameters[2].name = "taskId";
                parameters[2].value = taskId;

                parameters[3] = new B2BParameter();
                // The string "true" asks the service to return the payload as XML, which is what
                // the XmlNode[] cast below depends on.
                parameters[3].name = "returnPayloadAsXML";
                parameters[3].value = "true";

                request.parameter = parameters;

                // Blocking call; the UI thread waits for the response.
                B2BResponse response = client.getTask(request);
                client.Close();
                // The payload must arrive as an XmlNode array; any other runtime type throws
                // InvalidCastException, and an empty array makes xmlNodes[0] throw
                // IndexOutOfRangeException.
                XmlNode[] xmlNodes = (XmlNode[])response.payload;

                // Only the first payload node is used, both for display here and for parsing
                // below.
                this.ActualTask = xmlNodes[0].InnerXml;

                // Converts to LINQ to XML so the parser can query with XNamespace-qualified names.
                XDocument xDoc = this.ToXDocument(xmlNodes[0]);

                // Appends parsed calculations to CalculationModel.Items rather than replacing
                // them, so items build up across imports until the close command clears them.
                this._importAudanetCalculation(xDoc);

                // Auto-selection happens only at a count of exactly one. A payload with two
                // CLASSCalculation elements, or a second import without closing the first, leaves
                // Current unchanged, so the user has to pick one before exporting.
                if (this.CalculationModel.Items.Count == 1)
                {
                    this.CalculationModel.Current = this.CalculationModel.Items[0];
                    // Current is set inside CalculationModel, whose own changes are not raised
                    // through this property, so the whole property is announced to refresh
                    // bindings.
                    OnPropertyChanged("CalculationModel");
                }

            }
        }

        /// <summary>
        /// Walks the calculation document section by section: vehicle identification,
        /// administration and owner, model option descriptions, engineering data, then one
        /// Calculation per CLASSCalculation element. Element lookups use the namespace below, while
        /// the switch statements compare only LocalName, so child elements match on local name
        /// whatever their namespace. Unknown elements are skipped, and when a name repeats the last
        /// value read wins. One Vehicle object is built first and then shared by every calculation
        /// this call adds.
        /// </summary>
        private void _importAudanetCalculation(XDocument calculationDoc)
        {
            // Every XName queried with Descendants in this method is qualified with this
            // namespace; elements in any other namespace are not found by those queries.
            XNamespace xNs = @"http://www.garvidor.com/SAXIF";

            // nacitat Vehicle info
            Vehicle vehicleInfo = new Vehicle();
            // Only the first VehicleIdentification under any Vehicle is read; if none exists the
            // identification fields of vehicleInfo keep their defaults.
            var xVehicleIdentification = calculationDoc.Descendants(xNs+"Vehicle").Descendants(xNs+"VehicleIdentification").FirstOrDefault();
            if (xVehicleIdentification != null)
            {
                // Nodes() also returns text, comments and processing instructions, hence the
                // XElement test before switching on the name.
                var xElements = xVehicleIdentification.Nodes();
                foreach (var item in xElements)
                {

                    if (item is XElement)
                    {
                        XElement element = (item as XElement);
                        // Element.Value is the concatenated text of the element and all its
                        // descendants, and an empty element gives "" rather than null.
                        switch (element.Name.LocalName)
                        {
                            case "VIN":
                                vehicleInfo.VIN = element.Value;
                                break;

                            case "ManufacturerName":
                                vehicleInfo.ManufacturerName = element.Value;
                                break;

                            case "ModelName":
                                vehicleInfo.ModelName = element.Value;
                                break;

                            case "SubModelName":
                                vehicleInfo.SubModelName = element.Value;
                                break;

                        }
                    }
                }
            }
            // Administrative data is read from the first VehicleAdmin only, with the same
            // skip-unknown rule.
            var xVehicleAdmin = calculationDoc.Descendants(xNs + "Vehicle").Descendants(xNs + "VehicleAdmin").FirstOrDefault();
            if (xVehicleAdmin != null)
            {
                var xElements = xVehicleAdmin.Nodes();
                foreach (var item in xElements)
                {

                    if (item is XElement)
                    {
                        XElement element = (item as XElement);
                        switch (element.Name.LocalName)
                        {
                            case "PlateNumber":
                                vehicleInfo.PlateNumber = element.Value;
                                break;

                            case "FirstRegistrationDate":
                                vehicleInfo.FirstRegistrationDate = element.Value;
                                break;

                            case "RegistrationCountry":
                                vehicleInfo.RegistrationCountry = element.Value;
                                break;

                            case "NextTechCheck":
                                vehicleInfo.NextTechCheck = element.Value;
                                break;

                            case "NextEmissionTest":
                                vehicleInfo.NextEmissionTest = element.Value;
                                break;

                            // PreviousDamage and PreviousOwnerCount are matched on purpose and
                            // ignored, so they set nothing.
                            case "PreviousDamage":
                                break;

                            case "PreviousOwnerCount":
                                break;

                            // The owner is a nested element; only its direct children are
                            // examined.
                            case "VehicleOwner":
                                var xOwnerElements = element.Nodes();

                                foreach (var itemOwner in xOwnerElements)
                                {
                                    if (itemOwner is XElement)
                                    {
                                        XElement ownerElement = (itemOwner as XElement);
                                        switch (ownerElement.Name.LocalName)
                                        {

                                            // AddressList is matched and ignored, so owner address
                                            // data is not imported.
                                            case "AddressList":
                                                break;

                                            case "Salutation":
                                                vehicleInfo.VehicleOwnerSalutation = ownerElement.Value;
                                                break;

                                            case "FirstName":
                                                vehicleInfo.VehicleOwnerFirstName = ownerElement.Value;
                                                break;

                                            case "LastName":
                                                vehicleInfo.VehicleOwnerLastName = ownerElement.Value;
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // Gathers every VIN element under any VehicleModelOptions, then reads the MODesc
            // children of each ModelOptionDetail.
            var xModelOptionVins = calculationDoc.Descendants(xNs + "Vehicle").Descendants(xNs + "VehicleModelOptions").Descendants(xNs + "VIN").ToList();
            // Each description is appended with a leading ", ", so the descriptions "A" and "B"
            // build ", A, B".
            string text = "";
            foreach (var item in xModelOptionVins)
            {
                var xElements = item.Nodes();
                foreach (var item2 in xElements)
                {
                    if (item2 is XElement)
                    {
                        XElement element = (item2 as XElement);
                        switch (element.Name.LocalName)
                        {

                            case "ModelOptionDetail":
                                var xModelOptionsDetails = element.Nodes();

                                foreach (var subItem in xModelOptionsDetails)
                                {
                                    if (subItem is XElement)
                                    {
                                        XElement modelOptionElement = (subItem as XElement);
                                        switch (modelOptionElement.Name.LocalName)
                                        {
                                            case "MODesc":
                                                text += ", " + modelOptionElement.Value;
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // Engine, weight, colour and mileage values are stored as the raw strings from the
            // XML; none are converted to numbers.
            var xVehicleEngineering = calculationDoc.Descendants(xNs + "Vehicle").Descendants(xNs + "VehicleEngineering").FirstOrDefault();
            if (xVehicleEngineering != null)
            {
                var xElements = xVehicleEngineering.Nodes();
                foreach (var item in xElements)
                {

                    if (item is XElement)
                    {
                        XElement element = (item as XElement);
                        switch (element.Name.LocalName)
                        {
                            case "EnginePower":
                                vehicleInfo.EnginePower = element.Value;
                                break;

                            case "EngineSize":
                                vehicleInfo.EngineSize = element.Value;
                                break;

                            case "EngineType":
                                vehicleInfo.EngineType = element.Value;
                                break;

                            case "CurbWeight":
                                vehicleInfo.CurbWeight = element.Value;
                                break;

                            case "GrossWeight":
                                vehicleInfo.GrossWeight = element.Value;
                                break;

                            case "Color":
                                vehicleInfo.Color = element.Value;
                                break;

                            case "Mileage":
                                vehicleInfo.Mileage = element.Value;
                                break;

                            case "MileageUnit":
                                vehicleInfo.MileageUnit = element.Value;
                                break;

                            case "VehicleKind":
                                vehicleInfo.VehicleKind = element.Value;
                                break;

                        }
                    }
                }
            }
            // Each CLASSCalculation element found anywhere under any CalculationList becomes one
            // Calculation added to CalculationModel.Items.
            var xCalculations = calculationDoc.Descendants(xNs + "CalculationList").Descendants(xNs + "CLASSCalculation").ToList();
            // klasicka kalkulacia, nie odporucana existencia

            foreach (var item in xCalculations)
            {
                // A fresh Calculation per element; its lists start as whatever Calculation
                // initialises them to, and the parsers below only add to them.
                Calculation calculation = new Calculation();
                var xElements = item.Nodes();
                foreach (var item2 in xElements)
                {

                    if (item2 is XElement)
                    {
                        XElement element = (item2 as XElement);
                        switch (element.Name.LocalName)
                        {
                            case "ItemId":
                                calculation.ItemId = element.Value;
                                break;

                            case "CalculationId":
                                calculation.CalculationId = element.Value;
                                break;

                            // The rates are numeric and go through _convertToDouble, so a value
                            // such as "45,50" is read as 45.5 and a non-numeric one throws
                            // FormatException.
                            case "CLASSInput":
                                var xCLASSInput = element.Nodes();
                                foreach (var xCLASSNode in xCLASSInput)
                                {
                                    if (xCLASSNode is XElement)
                                    {
                                        XElement xCLASSElement = (xCLASSNode as XElement);
                                        switch (xCLASSElement.Name.LocalName)
                                        {

                                            case "CaptureDateTime":
                                                calculation.CaptureDate = xCLASSElement.Value;
                                                break;

                                            case "Rate1":
                                                calculation.Rate1 = this._convertToDouble(xCLASSElement.Value);
                                                break;

                                            case "Rate2":
                                                calculation.Rate2 = this._convertToDouble(xCLASSElement.Value);
                                                break;

                                            case "Rate3":
                                                calculation.Rate3 = this._convertToDouble(xCLASSElement.Value);
                                                break;

                                            case "RatePaint1":
                                                // The XML element RatePaint1 fills the RatePaint
                                                // property.
                                                calculation.RatePaint = this._convertToDouble(xCLASSElement.Value);
                                                break;

                                        }
                                    }
                                }
                                break;

                            // Every list below is read from CLASSXml/CalcData inside this
                            // CLASSResult. Descendants matches at any depth, so the chains do not
                            // require the elements to be direct children.
                            case "CLASSResult":
                                

                                // First() throws InvalidOperationException when a CLASSResult has
                                // no EditedOutput descendant, so that element is required.
                                calculation.EditedOutput = element.Descendants(xNs + "EditedOutput").First().Value;


                                var xSpareParts =
                                        element.Descendants(xNs + "CLASSXml")
                                        .Descendants(xNs + "CalcData")
                                        .Descendants(xNs + "SpareParts")
                                        .Descendants(xNs + "PartDtls")
                                        .Descendants(xNs + "PartDtl")
                                        .ToList();

                                foreach (var xSparePart in xSpareParts)
                                {
                                    if (xSparePart != null)
                                    {
                                        var xSparePartNodes = xSparePart.Nodes();
                                        // One SparePart per PartDtl; fields with no matching child
                                        // element keep their default values.
                                        SparePart sparePart = new SparePart();
                                        foreach (var xSparePartNode in xSparePartNodes)
                                        {

                                            if (xSparePartNode is XElement)
                                            {
                                                switch ((xSparePartNode as XElement).Name.LocalName)
                                                {
                                                    case "RepTyp":
                                                        sparePart.RepTyp = (xSparePartNode as XElement).Value;
                                                        break;

                                                    case "GId":
                                                        sparePart.GId = (xSparePartNode as XElement).Value;
                                                        break;

                                                    case "PartDesc":
                                                        sparePart.PartDesc = (xSparePartNode as XElement).Value;
                                                        break;

                                                    case "PartNo":
                                                        sparePart.PartNo = (xSparePartNode as XElement).Value;
                                                        break;

                                                    case "Price":
                                                        sparePart.Price = this._convertToDouble((xSparePartNode as XElement).Value);
                                                        // The price currency comes from the Cur attribute;
                                                        // if it is missing, Attribute returns null and
                                                        // reading .Value throws NullReferenceException.
                                                        sparePart.Currency = (xSparePartNode as XElement).Attribute("Cur").Value;
                                                        break;

                                                    case "Qty":
                                                        // The quantity is read from the Val attribute, not
                                                        // from the element text.
                                                        sparePart.Qty = this._convertToDouble((xSparePartNode as XElement).Attribute("Val").Value);
                                                        break;

                                                    case "PartSGN":
                                                        sparePart.PartSGN = (xSparePartNode as XElement).Value;
                                                        // The technical group is resolved from the SGNs
                                                        // dictionary loaded at construction; an SGN that is
                                                        // not listed gives "".
                                                        sparePart.TechnicalGroup = this._getAutoTaxTechnicalGroup(sparePart.PartSGN);
                                                        break;

                                                    case "PartTextNoSGN":
                                                        sparePart.PartTextNoSGN = (xSparePartNode as XElement).Value;
                                                        break;

                                                    case "PartPosIdSGN":
                                                        sparePart.PartPosIdSGN = (xSparePartNode as XElement).Value;
                                                        break;
                                                }
                                            }
                                        }
                                        // Added only after all of its child elements have been
                                        // read.
                                        calculation.SpareParts.Add(sparePart);
                                    }
                                }


                                // Labour positions are read from PartComposit elements under
                                // Labor/PartComposits.
                                var xLabours =
                                        element.Descendants(xNs + "CLASSXml")
                                        .Descendants(xNs + "CalcData")
                                        .Descendants(xNs + "Labor")
                                        .Descendants(xNs + "PartComposits")
                                        .Descendants(xNs + "PartComposit")
                                        .ToList();

                                foreach (var xLabour in xLabours)
                                {
                                    if (xLabour != null)
                                    {
                                        var xLabourNodes = xLabour.Nodes();
                                        Labour labour = new Labour();
                                        foreach (var xLabourNode in xLabourNodes)
                                        {

                                            if (xLabourNode is XElement)
                                            {
                                                switch ((xLabourNode as XElement).Name.LocalName)
                                                {
                                                    case "CompositeDesc":
                                                        labour.CompositeDesc = (xLabourNode as XElement).Value;
                                                        break;

                                                    case "LbrPosNo":
                                                        labour.LbrPosNo = (xLabourNode as XElement).Value;
                                                        break;

                                                    case "Price":
                                                        labour.Price = this._convertToDouble((xLabourNode as XElement).Value);
                                                        // As with spare parts, the Cur attribute is required
                                                        // next to a Price.
                                                        labour.Currency = (xLabourNode as XElement).Attribute("Cur").Value;
                                                        break;

                                                    case "Category":
                                                        labour.Category = (xLabourNode as XElement).Value;
                                                        break;

                                                    case "WuNo":
                                                        // WuNo and HrNo store their amount and unit in the
                                                        // Val and Unit attributes; both must be present.
                                                        labour.WuNoUnit = (xLabourNode as XElement).Attribute("Unit").Value;
                                                        labour.WuNoVal = this._convertToDouble((xLabourNode as XElement).Attribute("Val").Value);
                                                        break;

                                                    case "HrNo":
                                                        labour.HrNoUnit = (xLabourNode as XElement).Attribute("Unit").Value;
                                                        labour.HrNoVal = this._convertToDouble((xLabourNode as XElement).Attribute("Val").Value);
                                                        break;

                                                    case "RepTypFlag":
                                                        labour.RepTypFlag = (xLabourNode as XElement).Value;
                                                        break;

                                                    case "RepOrder":
                                                        labour.RepOrder = (xLabourNode as XElement).Value;
                                                        break;
                                                }
                                            }
                                        }
                                        calculation.Labours.Add(labour);
                                    }
                                }


                                // Second labour list: IDtl entries under Labor/IDtls, kept apart
                                // from the PartComposit positions.
                                var xLabourIdtls =
                                        element.Descendants(xNs + "CLASSXml")
                                        .Descendants(xNs + "CalcData")
                                        .Descendants(xNs + "Labor")
                                        .Descendants(xNs + "IDtls")
                                        .Descendants(xNs + "IDtl")
                                        .ToList();

                                foreach (var xLabourIdtl in xLabourIdtls)
                                {
                                    if (xLabourIdtl != null)
                                    {
                                        var xLabourIdtlNodes = xLabourIdtl.Nodes();
                                        LabourIdtl labourIdtl = new LabourIdtl();
                                        foreach (var xLabourIdtlNode in xLabourIdtlNodes)
                                        {

                                            if (xLabourIdtlNode is XElement)
                                            {
                                                switch ((xLabourIdtlNode as XElement).Name.LocalName)
                                                {
                                                    case "RepTyp":
                                                        labourIdtl.RepTyp = (xLabourIdtlNode as XElement).Value;
                                                        break;

                                                    case "GId":
                                                        labourIdtl.GId = (xLabourIdtlNode as XElement).Value;
                                                        break;

                                                    case "Price":
                                                        labourIdtl.Price = this._convertToDouble((xLabourIdtlNode as XElement).Value);
                                                        labourIdtl.Currency = (xLabourIdtlNode as XElement).Attribute("Cur").Value;
                                                        break;

                                                    case "PartDesc":
                                                        labourIdtl.PartDesc = (xLabourIdtlNode as XElement).Value;
                                                        break;

                                                    case "RepDesc":
                                                        labourIdtl.RepDesc = (xLabourIdtlNode as XElement).Value;
                                                        break;

                                                    case "WuNet":
                                                        // WuNet and WuNetHrNo carry Unit and Val attributes,
                                                        // and both are required.
                                                        labourIdtl.WuNetUnit = (xLabourIdtlNode as XElement).Attribute("Unit").Value;
                                                        labourIdtl.WuNetVal = this._convertToDouble((xLabourIdtlNode as XElement).Attribute("Val").Value);
                                                        break;

                                                    case "WuNetHrNo":
                                                        labourIdtl.WuNetHrNoUnit = (xLabourIdtlNode as XElement).Attribute("Unit").Value;
                                                        labourIdtl.WuNetHrNoVal = this._convertToDouble((xLabourIdtlNode as XElement).Attribute("Val").Value);
                                                        break;

                                                }
                                            }
                                        }
                                        calculation.LabourIdtls.Add(labourIdtl);
                                    }
                                }


                                // Paint preparation positions, from PntPrep elements under
                                // Paint/PaintPreparations.
                                var xPaintPreparations = 
                                        element.Descendants(xNs + "CLASSXml")
                                        .Descendants(xNs + "CalcData")
                                        .Descendants(xNs + "Paint")
                                        .Descendants(xNs + "PaintPreparations")
                                        .Descendants(xNs + "PntPrep")
                                        .ToList();

                                foreach (var xPaintPreparation in xPaintPreparations)
                                {
                                    if (xPaintPreparation != null)
                                    {
                                        var xPaintPreparationNodes = xPaintPreparation.Nodes();
                                        PaintPreparation paintPreparation = new PaintPreparation();
                                        foreach (var xPaintPreparationNode in xPaintPreparationNodes)
                                        {

                                            if (xPaintPreparationNode is XElement)
                                            {
                                                switch ((xPaintPreparationNode as XElement).Name.LocalName)
                                                {
                                                    case "LbrPosNo":
                                                        paintPreparation.LbrPosNo = (xPaintPreparationNode as XElement).Value;
                                                        break;

                                                    case "Price":
                                                        paintPreparation.Price = this._convertToDouble((xPaintPreparationNode as XElement).Value);
                                                        paintPreparation.Currency = (xPaintPreparationNode as XElement).Attribute("Cur").Value;
                                                        break;

                                                    case "CompositeDesc":
                                                        paintPreparation.CompositeDesc = (xPaintPreparationNode as XElement).Value;
                                                        break;

                                                    case "Category":
                                                        paintPreparation.Category = (xPaintPreparationNode as XElement).Value;
                                                        break;

                                                    case "WuNo":
                                                        paintPreparation.WuNoUnit = (xPaintPreparationNode as XElement).Attribute("Unit").Value;
                                                        paintPreparation.WuNoVal = this._convertToDouble((xPaintPreparationNode as XElement).Attribute("Val").Value);
                                                        break;

                                                    case "HrNo":
                                                        paintPreparation.HrNoUnit = (xPaintPreparationNode as XElement).Attribute("Unit").Value;
                                                        paintPreparation.HrNoVal = this._convertToDouble((xPaintPreparationNode as XElement).Attribute("Val").Value);
                                                        break;

                                                }
                                            }
                                        }
                                        calculation.PaintPreparations.Add(paintPreparation);
                                    }
                                }


                                // Paint positions, from PaintDtl elements under
                                // Paint/PaintPositions.
                                var xPaints =
                                        element.Descendants(xNs + "CLASSXml")
                                        .Descendants(xNs + "CalcData")
                                        .Descendants(xNs + "Paint")
                                        .Descendants(xNs + "PaintPositions")
                                        .Descendants(xNs + "PaintDtl")
                                        .ToList();

                                foreach (var xPaint in xPaints)
                                {
                                    if (xPaint != null)
                                    {
                                        var xPaintNodes = xPaint.Nodes();
                                        Paint paint = new Paint();
                                        foreach (var xPaintNode in xPaintNodes)
                                        {

                                            if (xPaintNode is XElement)
                                            {
                                                switch ((xPaintNode as XElement).Name.LocalName)
                                                {
                                                    case "RepTyp":
                                                        paint.RepTyp = (xPaintNode as XElement).Value;
                                                        break;

                                                    case "GId":
                                                        paint.GId = (xPaintNode as XElement).Value;
                                                        break;

                                                    case "Lbr":
                                                        // For paint positions the price is in the element
                                                        // named Lbr rather than Price, along with its Cur
                                                        // attribute.
                                                        paint.Price = this._convertToDouble((xPaintNode as XElement).Value);
                                                        paint.Currency = (xPaintNode as XElement).Attribute("Cur").Value;
                                                        break;

                                                    case "Desc":
                                                        paint.Desc = (xPaintNode as XElement).Value;
                                                        break;

                                                    case "RepTypDesc":
                                                        paint.RepTypDesc = (xPaintNode as XElement).Value;
                                                        break;

                                                    case "LbrPosNo":
                                                        paint.LbrPosNo = (xPaintNode as XElement).Value;
                                                        break;

                                                    case "Category":
                                                        paint.Category = (xPaintNode as XElement).Value;
                                                        break;

                                                    case "WuNo":
                                                        paint.WuNoUnit = (xPaintNode as XElement).Attribute("Unit").Value;
                                                        paint.WuNoVal = this._convertToDouble((xPaintNode as XElement).Attribute("Val").Value);
                                                        break;

                                                    case "HrNo":
                                                        paint.HrNoUnit = (xPaintNode as XElement).Attribute("Unit").Value;
                                                        paint.HrNoVal = this._convertToDouble((xPaintNode as XElement).Attribute("Val").Value);
                                                        break;

                                                }
                                            }
                                        }
                                        calculation.Paints.Add(paint);
                                    }
                                }


                                // Extra items; their price is in the element named Amnt.
                                var xExtraItems =
                                       element.Descendants(xNs + "CLASSXml")
                                       .Descendants(xNs + "CalcData")
                                       .Descendants(xNs + "ExtraItems")
                                       .Descendants(xNs + "ExtraItem")
                                       .ToList();

                                foreach (var xExtraItem in xExtraItems)
                                {
                                    if (xExtraItem != null)
                                    {
                                        var xExtraItemNodes = xExtraItem.Nodes();
                                        ExtraItem extraItem = new ExtraItem();
                                        foreach (var xExtraItemNode in xExtraItemNodes)
                                        {

                                            if (xExtraItemNode is XElement)
                                            {
                                                switch ((xExtraItemNode as XElement).Name.LocalName)
                                                {
                                                    case "RepTyp":
                                                        extraItem.RepTyp = (xExtraItemNode as XElement).Value;
                                                        break;

                                                    case "GId":
                                                        extraItem.GId = (xExtraItemNode as XElement).Value;
                                                        break;

                                                    case "Amnt":
                                                        extraItem.Price = this._convertToDouble((xExtraItemNode as XElement).Value);
                                                        extraItem.Currency = (xExtraItemNode as XElement).Attribute("Cur").Value;
                                                        break;
                                                    case "Desc":
                                                        extraItem.Desc = (xExtraItemNode as XElement).Value;
                                                        break;

                                                }
                                            }
                                        }
                                        calculation.ExtraItems.Add(extraItem);
                                    }
                                }


                                // Overhead material, read from the PCofPart children of PCofParts
                                // under FinalCalc/FCPart/FCSundry.
                                var xPcOfParts =
                                        element.Descendants(xNs + "CLASSXml")
                                        .Descendants(xNs + "CalcData")
                                        .Descendants(xNs + "FinalCalc")
                                        .Descendants(xNs + "FCPart")
                                        .Descendants(xNs + "FCSundry")
                                        .Descendants(xNs + "PCofParts")
                                        .ToList();

                                // Starts at 0, so a calculation without this data exports no
                                // overhead material line, because export skips amounts that are
                                // not above zero.
                                double expendableMaterial =0;
                                foreach (var xPcOfPart in xPcOfParts)
                                {
                                    if (xPcOfPart != null)
                                    {
                                        var xPcOfPartNodes = xPcOfPart.Nodes();
                                        foreach (var xPcOfPartNode in xPcOfPartNodes)
                                        {

                                            if (xPcOfPartNode is XElement)
                                            {
                                                switch ((xPcOfPartNode as XElement).Name.LocalName)
                                                {
                                                    case "PCofPart":
                                                        // Assignment, not a sum: when several PCofPart
                                                        // values are found, the last one read is kept, so 10
                                                        // followed by 15 gives 15.
                                                        expendableMaterial =  this._convertToDouble((xPcOfPartNode as XElement).Value);
                                                        break;

                                                }
                                            }
                                        }
                                    }
                                }

                                calculation.ExpendableMaterial = expendableMaterial;



                                // Additional costs come from the Adds child of
                                // FinalCalc/GrandTotal, with the same last-value-kept rule.
                                var xGrandTotal =
                                        element.Descendants(xNs + "CLASSXml")
                                        .Descendants(xNs + "CalcData")
                                        .Descendants(xNs + "FinalCalc")
                                        .Descendants(xNs + "GrandTotal")
                                        .ToList();

                                double additionalCosts =0;
                                foreach (var xGrandTotalItem in xGrandTotal)
                                {
                                    if (xGrandTotalItem != null)
                                    {
                                        var xGrandTotalNodes = xGrandTotalItem.Nodes();
                                        foreach (var xGrandTotalNode in xGrandTotalNodes)
                                        {

                                            if (xGrandTotalNode is XElement)
                                            {
                                                switch ((xGrandTotalNode as XElement).Name.LocalName)
                                                {
                                                    case "Adds":
                                                        additionalCosts = this._convertToDouble((xGrandTotalNode as XElement).Value);
                                                        break;

                                                }
                                            }
                                        }
                                    }
                                }

                                calculation.AdditionalCosts = additionalCosts;


                                // Paint material total, from TotMat under
                                // FinalCalc/FCPaint/PntMat, again keeping the last value read.
                                var xPaintMaterials =
                                        element.Descendants(xNs + "CLASSXml")
                                        .Descendants(xNs + "CalcData")
                                        .Descendants(xNs + "FinalCalc")
                                        .Descendants(xNs + "FCPaint")
                                        .Descendants(xNs + "PntMat")
                                        .ToList();

                                double paintMaterial = 0;
                                foreach (var xPaintMaterial in xPaintMaterials)
                                {
                                    if (xPaintMaterial != null)
                                    {
                                        var xPaintMaterialNodes = xPaintMaterial.Nodes();
                                        foreach (var xPaintMaterialNode in xPaintMaterialNodes)
                                        {

                                            if (xPaintMaterialNode is XElement)
                                            {
                                                switch ((xPaintMaterialNode as XElement).Name.LocalName)
                                                {
                                                    case "TotMat":
                                                        paintMaterial = this._convertToDouble((xPaintMaterialNode as XElement).Value);
                                                        break;

                                                }
                                            }
                                        }
                                    }
                                }


                                calculation.PaintMaterial = paintMaterial;


                                // Ends the CLASSResult case; any other child of CLASSCalculation
                                // is ignored.
                                break;
                        }
                    }
                }

                // Assigned once per calculation but always the same Vehicle object. If the
                // document has no CLASSCalculation elements, VehicleInfo, Items and
                // CalculationLoaded are left unchanged.
                this.CalculationModel.VehicleInfo = vehicleInfo;

                // Appended to the existing items; nothing here checks for a calculation with the
                // same CalculationId.
                this.CalculationModel.Items.Add(calculation);
                // A loaded calculation replaces the help panel.
                this.ShowDesktopHelp = false;
                this.CalculationLoaded = true;
            }
            // Reached after the loop even when no calculation was found; if parsing throws
            // earlier, this line is not reached and the flag stays true.
            this.CalculationImporting = false;

        } 

        /// <summary>
        /// Builds the output model from the selected calculation, writes it to disk, then confirms
        /// with a message box; an exception in either step skips the message.
        /// </summary>
        private void _exportCalculation()
        {

            // Must run before the write, which serializes whatever AutoTaxOutput holds at that
            // moment.
            this._prepareAutoTaxModel();
            this._writeAutoTaxModelToXml();

            // Shown only after the file has been written; the text asks the user to close the
            // program.
            MessageBox.Show("Kalkulácia bola úspešne vyexportovaná do systému AutoTax.\nProsím ukončite tento program.", "AutoTax Import", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Empties the calculation list and the selection so the window returns to its not-loaded
        /// state; VehicleInfo keeps the last imported vehicle.
        /// </summary>
        private void _closeCurrentCalculation()
        {
            this.CalculationModel.Items.Clear();
            this.CalculationModel.Current = null;
            this.CalculationLoaded = false;
            // Raised by hand because Items and Current are changed inside CalculationModel.
            OnPropertyChanged("CalculationModel");

        }


        /// <summary>
        /// Opens the settings window and, only if it was confirmed, reloads the shared settings
        /// list and recomputes ShowDesktopHelp from the new row count.
        /// </summary>
        private void _SetConnectionSettings()
        {
            ConnectionSettingsWindow window = new ConnectionSettingsWindow();
            // A cancelled or closed dialog returns false or null, and then nothing is reloaded.
            var result = window.ShowDialog();

            if (result == true)
            {
                // obnovim zoznam connection settings
                ConnectionSettings connSettings = new ConnectionSettings();
                // The settings are read again instead of taken from the window, so the singleton
                // matches what GetRows returns after the edit.
                ConnectionSettingsSingleton.Instance.ConnectionSettings = connSettings.GetRows();

                // nacitanie a pripradne zobrazenie pomocneho okna
                if (ConnectionSettingsSingleton.Instance.ConnectionSettings.Count == 0)
                {
                    this.ShowDesktopHelp = true;
                }
                else
                {
                    this.ShowDesktopHelp = false;
                }

            }
        }

        #region Helper methods
        /// <summary>
        /// Bridges the XmlNode from the service proxy to LINQ to XML by reading the node through an
        /// XmlNodeReader.
        /// </summary>
        private XDocument ToXDocument(XmlNode xmlNode)
        {
            using (XmlNodeReader nr = new XmlNodeReader(xmlNode))
            {
                // Puts the reader on the first content node so XDocument.Load starts at an element
                // and not at leading whitespace or comments.
                nr.MoveToContent();
                // Load reads the node fully before returning, so disposing the reader afterwards
                // is safe for the returned document.
                return XDocument.Load(nr);
            }
        }

        /// <summary>
        /// Normalises a numeric string for an invariant parse: plus signs are removed, the text is
        /// trimmed, and commas become decimal points. For example " +1,5 " becomes "1.5" and then
        /// 1.5. A value with both a thousands separator and a decimal comma, such as "1.234,56",
        /// becomes "1.234.56" and throws FormatException, as does an empty string; a null value
        /// throws NullReferenceException at Replace.
        /// </summary>
        private double _convertToDouble(string value)
        {
            var valueStr = value.Replace("+", "").Trim().Replace(",", ".");
            return Convert.ToDouble(valueStr, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Looks up the technical unit for an SGN in the dictionary filled at construction; a
        /// missing key gives an empty string, so a part whose SGN is not listed exports with an
        /// empty technical unit.
        /// </summary>
        private string _getAutoTaxTechnicalGroup(string sgnNumber)
        {
            string autoTaxTechnicalGroup = "";
            if (this.SGNs.ContainsKey(sgnNumber))
            {
                autoTaxTechnicalGroup = this.SGNs[sgnNumber];
            }

            return autoTaxTechnicalGroup;
        }

        /// <summary>
        /// Rebuilds AutoTaxOutput from CalculationModel.Current, so repeated exports never add onto
        /// an earlier result. SpareParts receives the parts, then overhead material, then paint
        /// material; Labours receives labour positions, IDtl entries, paints, paint preparations,
        /// then additional costs. Current must not be null.
        /// </summary>
        private void _prepareAutoTaxModel()
        {
            this.AutoTaxOutput = new AutoTaxModel();

            // spare parts
            foreach(SparePart sparePart in this.CalculationModel.Current.SpareParts)
            {
                // Each spare part maps name, price and technical group; currency, quantity and
                // part number are not carried over.
                AutoTaxSparePart autoTaxSparePart = new AutoTaxSparePart();
                autoTaxSparePart.Name = sparePart.PartDesc;
                autoTaxSparePart.Price = sparePart.Price;
                autoTaxSparePart.IsPaint = false;
                autoTaxSparePart.TechnicalUnit = sparePart.TechnicalGroup;
                
                this.AutoTaxOutput.SpareParts.Add(autoTaxSparePart);
            }

            // Zero or negative overhead material is not exported.
            if (this.CalculationModel.Current.ExpendableMaterial > 0)
            {
                AutoTaxSparePart autoTaxSparePart = new AutoTaxSparePart();
                autoTaxSparePart.Name = "Režijný materiál";
                autoTaxSparePart.Price = this.CalculationModel.Current.ExpendableMaterial;
                // The synthetic overhead material line gets no technical unit.
                autoTaxSparePart.IsPaint = false;

                this.AutoTaxOutput.SpareParts.Add(autoTaxSparePart);
            }

            // Labours
            foreach(Labour labour in this.CalculationModel.Current.Labours)
            {
                // The labour category string is passed on as the rate identifier; hours and units
                // come from the HrNo and WuNo values.
                AutoTaxLabour autoTaxLabour = new AutoTaxLabour();
                autoTaxLabour.Name = labour.CompositeDesc;
                autoTaxLabour.TotalPrice = labour.Price;
                autoTaxLabour.Rate = labour.Category;
                autoTaxLabour.NumberOfHours = labour.HrNoVal;
                autoTaxLabour.NumberOfUnits = labour.WuNoVal;
                autoTaxLabour.IsPaint = false;
                autoTaxLabour.IsPriceEnteredDirectly = false;

                this.AutoTaxOutput.Labours.Add(autoTaxLabour);
                
            }

            // labour idtls
            foreach (LabourIdtl labourIdtl in this.CalculationModel.Current.LabourIdtls)
            {
                // The name joins the part and repair descriptions with one space and trims it, so
                // "Door" with an empty RepDesc gives "Door".
                AutoTaxLabour autoTaxLabour = new AutoTaxLabour();
                autoTaxLabour.Name = (labourIdtl.PartDesc + " " + labourIdtl.RepDesc).Trim();
                autoTaxLabour.TotalPrice = labourIdtl.Price;
                // IDtl entries have no category, so a fixed rate "1" is written for them.
                autoTaxLabour.Rate = "1";
                autoTaxLabour.NumberOfHours = labourIdtl.WuNetHrNoVal;
                autoTaxLabour.NumberOfUnits = labourIdtl.WuNetVal;
                autoTaxLabour.IsPaint = false;
                autoTaxLabour.IsPriceEnteredDirectly = false;

                this.AutoTaxOutput.Labours.Add(autoTaxLabour);

            }

            // Reset before the paint loop so a calculation without qualifying paints exports 0
            // rather than a value from an earlier export.
            this.AutoTaxOutput.RateNumberOfWuForHour = 0;
            // Paints
            foreach (Paint paint in this.CalculationModel.Current.Paints)
            {
                // Paint positions are exported as labour entries marked IsPaint.
                AutoTaxLabour autoTaxPaint = new AutoTaxLabour();
                autoTaxPaint.Name = paint.Desc;
                autoTaxPaint.TotalPrice = paint.Price;
                autoTaxPaint.IsPaint = true;
                autoTaxPaint.IsPriceEnteredDirectly = false;
                autoTaxPaint.Rate = paint.Category;
                autoTaxPaint.NumberOfHours = paint.HrNoVal;
                autoTaxPaint.NumberOfUnits = paint.WuNoVal;

                this.AutoTaxOutput.Labours.Add(autoTaxPaint);

                // Both values must be positive, which avoids dividing by zero. The ratio is
                // overwritten on each qualifying paint, so the last one wins: WuNo 20 with HrNo 2
                // gives 10.
                if (paint.HrNoVal > 0 && paint.WuNoVal > 0)
                {
                    this.AutoTaxOutput.RateNumberOfWuForHour = paint.WuNoVal / paint.HrNoVal;
                }
            }

            // paint preparations
            foreach (PaintPreparation paintPreparation in this.CalculationModel.Current.PaintPreparations)
            {
                // Paint preparations are also exported as IsPaint labour entries.
                AutoTaxLabour autoTaxPaintPreparation = new AutoTaxLabour();
                autoTaxPaintPreparation.Name = paintPreparation.CompositeDesc;
                autoTaxPaintPreparation.TotalPrice = paintPreparation.Price;
                autoTaxPaintPreparation.IsPaint = true;
                autoTaxPaintPreparation.IsPriceEnteredDirectly = false;
                autoTaxPaintPreparation.Rate = paintPreparation.Category;
                autoTaxPaintPreparation.NumberOfHours = paintPreparation.HrNoVal;
                autoTaxPaintPreparation.NumberOfUnits = paintPreparation.WuNoVal;

                this.AutoTaxOutput.Labours.Add(autoTaxPaintPreparation);

            }

            // paint material
            if (this.CalculationModel.Current.PaintMaterial > 0)
            {
                // Paint material becomes a spare part marked IsPaint, added only when it is above
                // zero.
                AutoTaxSparePart autoTaxSparePart = new AutoTaxSparePart();
                autoTaxSparePart.Name = "Lak materiál";
                autoTaxSparePart.Price = this.CalculationModel.Current.PaintMaterial;
                autoTaxSparePart.IsPaint = true;

                this.AutoTaxOutput.SpareParts.Add(autoTaxSparePart);
            }

            // AdditionalCosts
            if (this.CalculationModel.Current.AdditionalCosts > 0)
            {
                // Additional costs become one labour entry with only a name and total price. It is
                // the only entry flagged IsPriceEnteredDirectly, and it has no rate, hours or
                // units.
                AutoTaxLabour autoTaxLabour = new AutoTaxLabour();
                autoTaxLabour.Name = "Vedľajšie náklady";
                autoTaxLabour.TotalPrice = this.CalculationModel.Current.AdditionalCosts;
                autoTaxLabour.IsPaint = false;
                autoTaxLabour.IsPriceEnteredDirectly = true;

                this.AutoTaxOutput.Labours.Add(autoTaxLabour);
            }
            
            // Vehicle info a Rate
            this.AutoTaxOutput.VehicleInfo = this.CalculationModel.VehicleInfo;
            // VehicleInfo is passed by reference from CalculationModel, while the four rates are
            // copied from the selected calculation.
            this.AutoTaxOutput.Rate1 = this.CalculationModel.Current.Rate1;
            this.AutoTaxOutput.Rate2 = this.CalculationModel.Current.Rate2;
            this.AutoTaxOutput.Rate3 = this.CalculationModel.Current.Rate3;
            this.AutoTaxOutput.RatePaint = this.CalculationModel.Current.RatePaint;
        }

        /// <summary>
        /// Serializes AutoTaxOutput to AutoTaxModel.xml, in App.AutotaxOutputDirectory when it is
        /// set and otherwise relative to the process's current directory. A directory of C:\Out
        /// gives C:\Out\AutoTaxModel.xml.
        /// </summary>
        private void _writeAutoTaxModelToXml()
        {
            string fileName = "AutoTaxModel.xml";
            if (!String.IsNullOrEmpty(App.AutotaxOutputDirectory))
            {
                fileName = App.AutotaxOutputDirectory + "\\" + fileName;
            }

            // StreamWriter creates or overwrites the file and writes UTF-8 by default; the using
            // block flushes and closes it even if serialization throws.
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AutoTaxModel));
                serializer.Serialize(writer, this.AutoTaxOutput);
            }

        }

        /// <summary>
        /// Loads the SGN to technical unit table from Data\SGNList.xml under the application's base
        /// directory, so it does not depend on the current working directory. Each entry is added
        /// with Add, so a duplicate SGN throws ArgumentException and stops construction.
        /// </summary>
        private void _fillSGNList()
        {
            string sgnListPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Data\SGNList.xml");

            AudanetSGNList audanetSGNList;

            using (StreamReader reader = new System.IO.StreamReader(sgnListPath))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AudanetSGNList));
                audanetSGNList = (AudanetSGNList)serializer.Deserialize(reader);
            }

            foreach (AudanetSGN sgn in audanetSGNList.SGNs)
            {
                this.SGNs.Add(sgn.SGN, sgn.TechnicalUnit);
            }
            
        }


        /// <summary>
        /// Serializes any object to a tab-indented XML string written in ISO-8859-2, and decodes
        /// the bytes with the same encoding, so the string matches the encoding named in its XML
        /// declaration.
        /// </summary>
        private static string SerializeObjectToXmlString<T>(T obj)
        {
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                // prepare settings
                System.Xml.XmlWriterSettings XmlSettings = new System.Xml.XmlWriterSettings();
                XmlSettings.Encoding = System.Text.Encoding.GetEncoding("iso-8859-2");
                XmlSettings.Indent = true;
                XmlSettings.IndentChars = "\t";
                XmlSettings.NewLineChars = System.Environment.NewLine;
                XmlSettings.ConformanceLevel = System.Xml.ConformanceLevel.Document;

                // The writer is disposed before stream.ToArray so all buffered output is flushed
                // into the memory stream before it is read.
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stream, XmlSettings))
                {
                    xs.Serialize(writer, obj);
                }

                return XmlSettings.Encoding.GetString(stream.ToArray());
            }
        }
        #endregion
    }



}
