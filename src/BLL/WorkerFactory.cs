/*
 * Turns a task name string into a new worker instance. The static constructor fills a name-to-type
 * table once, and GetWorker looks a name up and creates a fresh instance of the mapped type.
 * Several names map to the same type, so instances of one type are told apart only by what the
 * caller sets on them afterward, such as TaskName and TaskParams. Names are matched with the
 * dictionary's default case-sensitive comparison.
 */
using System;
using System.Collections.Generic;
using VaultIntegrationProcessor.Exports.BLL;
using VaultIntegrationProcessor.Feeds.BLL;
using VaultIntegrationProcessor.WebServices;

namespace VaultIntegrationProcessor.BLL
{
    internal class WorkerFactory
    {
        /// <summary>
        /// Filled once in the static constructor and read by GetWorker; a duplicate key in Add
        /// would throw there and make the class unusable.
        /// </summary>
        private static Dictionary<string, Type> _mapping;

        static WorkerFactory()
        {
            _mapping = new Dictionary<string, Type>();

            // Each key is one task name; reusing a type under several names gives each name its
            // own separate instance from GetWorker.
            _mapping.Add("ScheduledExports", typeof(ScheduledExport));
            _mapping.Add("AmazonTrackingExportRenroTix", typeof(AmazonTrackingExport));
            _mapping.Add("AmazonTrackingExportGadzooks", typeof(AmazonTrackingExport));
            _mapping.Add("AmazonExportSam", typeof(AmazonInventoryExport));
            _mapping.Add("AmazonExportLee", typeof(AmazonInventoryExport));
            _mapping.Add("AmazonExportCmax", typeof(AmazonCmaxExport));
            _mapping.Add("AmazonExportCmax2", typeof(AmazonCmaxExport));
            _mapping.Add("AmazonExportGadzooksCmax", typeof(AmazonCmaxExport));
            _mapping.Add("RakutenRenroTixCmaxExport", typeof(AmazonCmaxExport));
            _mapping.Add("NeweggInventoryExport", typeof(NeweggInventoryExport));
            _mapping.Add("NeweggBusinessInventoryExport", typeof(NeweggInventoryExport));
            _mapping.Add("AmazonExportGadzooksAppEagle", typeof(AppEagleExport));
            _mapping.Add("AmazonExportGadzooksBQool", typeof(BQoolExport));
            _mapping.Add("AmazonExportGadzooksFeedvisor", typeof(FeedvisorExport));
            _mapping.Add("RakutenRenroTixInventoryExport", typeof(RakutenInventoryExport));
            _mapping.Add("RakutenRenroTixTrackingExport", typeof(RakutenTrackingExport));
            _mapping.Add("IngramMicroCategoryFeed", typeof(IngramMicroCategoryFeed));
            _mapping.Add("SynnexCategoryFeed", typeof(SynnexCategoryFileFeed));
            _mapping.Add("DAndHCategoryFeed", typeof(DAndHCategoryFeed));
            _mapping.Add("IngramMicroPriceFeed", typeof(IngramMicroPriceFeed));
            _mapping.Add("IngramMicroAvailabilityFeed", typeof(IngramMicroAvailabilityFeed));
            _mapping.Add("TechDataProductFeed", typeof(TechDataProductFeed));
            _mapping.Add("TechDataPriceFeed", typeof(TechDataPriceFeed));
            _mapping.Add("TechDataAvailabilityFeed", typeof(TechDataAvailabilityFeed));
            _mapping.Add("DAndHPriceAvailabilityFeed", typeof(DAndHPriceAvailabilityFeed));
            _mapping.Add("SynnexPriceAvailFeed", typeof(SynnexPriceAvailabilityFeed));
            _mapping.Add("SynnexInventoryFeed", typeof(SynnexInventoryFeed));
            _mapping.Add("ArbitechPriceAvailabilityFeed", typeof(ArbitechPriceAvailabilityFeed));
            _mapping.Add("BlueStarPriceAvailabilityFeed", typeof(BlueStarPriceAvailabilityFeed));
            _mapping.Add("CdwPriceFeed", typeof(CdwPriceFeed));
            _mapping.Add("TigerDirectPriceAvailabilityFeed", typeof(TigerDirectPriceAvailabilityFeed));
            _mapping.Add("AsiPriceAvailabilityFeed", typeof(AsiPriceAvailabilityFeed));
            _mapping.Add("SuppliesNetworkPriceAvailabilityFeed", typeof(SuppliesNetworkPriceAvailabilityFeed));
            _mapping.Add("EtilizeMfgNameXrefFeed", typeof(EtilizeMfgNameXrefFeed));
            _mapping.Add("VendorOrdersStatusUpdate", typeof(VendorOrdersStatusUpdate));
            _mapping.Add("VendorOrderTrackingUpdate", typeof(VendorOrderTrackingUpdate));
            _mapping.Add("AmazonGetOrdersGadzooks", typeof(WebServices.AmazonMarketplaceGetOrders.AmazonMarketplaceGetOrders));
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the name is already mapped.
        /// </summary>
        private static void AddMapping(string query, Type concreteType)
        {
            _mapping.Add(query, concreteType);
        }

        /// <summary>
        /// Unknown names throw ApplicationException instead of returning null.
        /// Activator.CreateInstance needs a public parameterless constructor on the mapped type,
        /// and the as cast gives null if that type does not derive from BaseWorker.
        /// </summary>
        public static BaseWorker GetWorker(string desiredThing)
        {
            if (!_mapping.ContainsKey(desiredThing))
            {
                throw new ApplicationException("No mapping is defined for: " + desiredThing + " in the Worker Factory.  Task will not be performed.");
            }

            return Activator.CreateInstance(_mapping[desiredThing]) as BaseWorker;
        }

    }
}
