/*
 * Abstract worker for a product-category task that declares only the parameter key names for
 * credentials, merchant, marketplace, service URL and sales channel.
 */
namespace VaultIntegrationProcessor.WebServices.AmazonMarketplaceProducts
{
    public abstract class AmazonMarketplaceGetProductCategories : BLL.BaseWorker
    {
        #region Task Constants

        private const string PARAM_ACCESS_KEY_ID = "AccessKeyId";
        private const string PARAM_SECRET_ACCESS_KEY = "SecretAccessKey";
        private const string PARAM_MERCHANT_ID = "MerchantId";
        private const string PARAM_MARKETPLACE_ID = "MarketplaceId";
        private const string PARAM_SERVICE_URL = "ServiceUrl";
        private const string PARAM_SALESCHANNEL_ID = "SalesChannelId";

        #endregion

    }
}
