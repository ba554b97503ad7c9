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

        /// <summary>
        /// Stamps with the file date the inventory of the vendor's products whose staged quantity
        /// equals the stored one, so that clearing the previous inventory keeps them. The staging
        /// table's SKU and quantity columns are named by the caller.
        /// </summary>
        private void KeepUnchangedInventory(string stagingTable, string skuColumn, string qtyColumn, int vendorId, DateTime fileDate)
        {
            Execute("UPDATE ProductInventories SET ModifyDate = @p1 WHERE ProductId IN (SELECT p.ProductId FROM " + stagingTable + " s" +
                " JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s." + skuColumn + " WHERE p.ProductId = ProductInventories.ProductId" +
                " AND s." + qtyColumn + " = ProductInventories.QtyAvailable)", vendorId, fileDate);
        }
    }

    public class spClearPreviousVendorInventory_Result
    {
        public int? RecordsUpdated { get; set; }
    }
}
