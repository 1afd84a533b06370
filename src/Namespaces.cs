// Namespaces that some files import without using anything from them
namespace Framework { }
namespace TNetSDK { }
namespace ZNet { }
