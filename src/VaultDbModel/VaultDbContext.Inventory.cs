using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    public partial class VaultDbContext
    {
        /// <summary>
        /// Sets to zero the quantity of the vendor's products that the availability file did not
        /// update, that is, whose inventory was last changed before the file's processing date.
        /// </summary>
        public List<spClearPreviousVendorInventory_Result> spClearPreviousVendorInventory(int vendorId, DateTime fileDate)
        {
            int count = Execute("UPDATE ProductInventories SET QtyAvailable = 0, ModifyDate = @p2 WHERE QtyAvailable <> 0 AND ModifyDate < @p1" +
                " AND ProductId IN (SELECT ProductId FROM Products WHERE VendorId = @p0)", vendorId, fileDate, DateTime.Now);
            return new List<spClearPreviousVendorInventory_Result> { new spClearPreviousVendorInventory_Result { RecordsUpdated = count } };
        }
    }

    public class spClearPreviousVendorInventory_Result
    {
        public int? RecordsUpdated { get; set; }
    }
}
