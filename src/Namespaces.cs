// Namespaces that files import and use nothing from.
namespace VaultIntegrationProcessor.Tools { }
namespace VaultIntegrationProcessor.Enums { }
namespace VaultIntegrationProcessor.Feeds.Processors { }
namespace VaultIntegrationProcessor.Feeds.FileList { }
namespace VaultFileParser { }
namespace AmazonFeedDefinition { }
namespace Calvino.DataLayer.Core { }
namespace VaultDataLayer.BLL { }
namespace VaultDataLayer.Data { }
namespace VaultDataLayer { }
