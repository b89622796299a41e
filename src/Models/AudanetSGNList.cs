/*
 * The list in Data\SGNList.xml that gives each Audanet SGN its AutoTax technical unit.
 */
using System.Collections.Generic;

namespace SelviRex.Models
{
    public class AudanetSGNList
    {
        public List<AudanetSGN> SGNs;
    }

    public class AudanetSGN
    {
        public string SGN;
        public string TechnicalUnit;
    }
}
