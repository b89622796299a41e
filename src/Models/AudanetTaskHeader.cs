/*
 * The tasks that findTasks lists for one login: the list, the task picked in it, and the login and
 * password it was loaded with, which getTask needs again.
 */
using System.Collections.ObjectModel;

namespace SelviRex.Models
{
    public class AudanetTaskHeader
    {
        public string TaskId { get; set; }
        public string PlateNumber { get; set; }
        public string ManufacturerName { get; set; }
        public string ModelName { get; set; }
    }

    public class AudanetTaskHeaderModel
    {
        public AudanetTaskHeaderModel()
        {
            this.Items = new ObservableCollection<AudanetTaskHeader>();
        }

        public ObservableCollection<AudanetTaskHeader> Items { get; private set; }
        public AudanetTaskHeader Current { get; set; }
        public string LoginId { get; set; }
        public string Password { get; set; }
    }
}
