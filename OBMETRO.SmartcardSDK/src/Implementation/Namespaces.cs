// Namespaces named by using directives of this part that hold no types of their own.
namespace OBMETRO.Core { }
namespace OBMETRO.SmartcardSDK.Public.Flags { }
