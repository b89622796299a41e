/*
 * Holds the imported task: its vehicle and its calculations, one of which is the current one that
 * the export takes. Each calculation keeps the positions of the SAXIF result as the import reads
 * them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelviRex.ViewModels;

namespace SelviRex.Models
{
    /// <summary>
    /// Holds the imported calculations and the vehicle they belong to. Current and VehicleInfo
    /// raise PropertyChanged through ViewModelBase, so bound views follow a new choice. Items is an
    /// observable list that keeps one instance for the model's lifetime. Calculation and its
    /// position classes are plain holders filled by the import. They raise no change notifications,
    /// so edits made to them after binding are not announced to views.
    /// </summary>
    public class CalculationModel : ViewModelBase
    {
        public CalculationModel()
        {
            this.Items = new ObservableCollection<Calculation>();
        }

        /// <summary>
        /// The setter is private, so callers empty and refill this same collection rather than
        /// replacing it, and bindings to it stay attached.
        /// </summary>
        public ObservableCollection<Calculation> Items { get; private set; }

        private Calculation _Current;
        public Calculation Current
        {
            get { return _Current; }
            set
            {
                // The comparison is by reference: setting the same instance again raises no event,
                // while an equal but distinct object does.
                if (value != _Current)
                {
                    _Current = value;
                    this.OnPropertyChanged("Current");
                }
            }
        }

        private Vehicle _VehicleInfo;
        public Vehicle VehicleInfo
        {
            get { return _VehicleInfo; }
            set
            {
                if (value != _VehicleInfo)
                {
                    _VehicleInfo = value;
                    this.OnPropertyChanged("VehicleInfo");
                }
            }
        }
    }

    public class Calculation
    {
        /// <summary>
        /// All lists start empty so the import can add positions directly.
        /// </summary>
        public Calculation()
        {
            this.SpareParts = new List<SparePart>();
            this.Labours = new List<Labour>();
            this.LabourIdtls = new List<LabourIdtl>();
            this.Paints = new List<Paint>();
            this.PaintPreparations = new List<PaintPreparation>();
            this.ExtraItems = new List<ExtraItem>();
        }

        public string ItemId { get; set; }
        public string CalculationId { get; set; }
        public string CaptureDate { get; set; }
        /// <summary>
        /// Hourly rates stored as doubles; the import tests read 38.5, 42, 48 and 45 for task T1001
        /// under any culture.
        /// </summary>
        public double Rate1 { get; set; }
        public double Rate2 { get; set; }
        public double Rate3 { get; set; }
        public double RatePaint { get; set; }
        public string EditedOutput { get; set; }

        /// <summary>
        /// These lists cannot be replaced from outside, so every position the import reads goes
        /// into the instances created in the constructor.
        /// </summary>
        public List<SparePart> SpareParts { get; private set; }
        public List<Labour> Labours { get; private set; }
        public List<LabourIdtl> LabourIdtls { get; private set; }
        public List<Paint> Paints { get; private set; }
        public List<PaintPreparation> PaintPreparations { get; private set; }
        public List<ExtraItem> ExtraItems { get; private set; }

        /// <summary>
        /// These are sums over the whole calculation, not positions. The export tests show them
        /// turned into extra spare-part and labour rows, and left out when they are zero.
        /// </summary>
        public double ExpendableMaterial { get; set; }
        public double AdditionalCosts { get; set; }
        public double PaintMaterial { get; set; }
    }

    /// <summary>
    /// Prices and quantities are doubles; every other value stays a string as the import reads it,
    /// including numeric codes such as GId or PartSGN.
    /// </summary>
    public class SparePart
    {
        public string RepTyp;
        public string GId;
        public string PartDesc;
        public string PartNo;
        public double Price;
        public string Currency;
        public double Qty;
        public string PartSGN;
        public string TechnicalGroup;
        public string PartTextNoSGN;
        public string PartPosIdSGN;
    }

    public class Labour
    {
        public string CompositeDesc;
        public string LbrPosNo;
        public double Price;
        public string Currency;
        public string Category;
        public string WuNoUnit;
        public double WuNoVal;
        public string HrNoUnit;
        public double HrNoVal;
        public string RepTypFlag;
        public string RepOrder;
    }

    public class LabourIdtl
    {
        public string RepTyp;
        public string GId;
        public double Price;
        public string Currency;
        public string PartDesc;
        public string RepDesc;
        public string WuNetUnit;
        public double WuNetVal;
        public string WuNetHrNoUnit;
        public double WuNetHrNoVal;
    }

    public class Paint
    {
        public string RepTyp;
        public string GId;
        public double Price;
        public string Currency;
        public string Desc;
        public string RepTypDesc;
        public string LbrPosNo;
        public string Category;
        public string WuNoUnit;
        public double WuNoVal;
        public string HrNoUnit;
        public double HrNoVal;
    }

    public class PaintPreparation
    {
        public string LbrPosNo;
        public double Price;
        public string Currency;
        public string CompositeDesc;
        public string Category;
        public string WuNoUnit;
        public double WuNoVal;
        public string HrNoUnit;
        public double HrNoVal;
    }

    public class ExtraItem
    {
        public string RepTyp;
        public string GId;
        public double Price;
        public string Currency;
        public string Desc;
    }
}
