// Namespaces that files of the tree import but that hold no type the tree uses.
namespace ZalneRio.Providers.Digest { }
namespace ZalneRio.Providers.Signature { }
namespace ZalneRio.Providers.SymmetricEncryption { }
namespace ZalneRio.Logging { }
namespace ZalneRio.Http { }
namespace ZalneRio.Ocsp { }
namespace ZalneRio.OCSP { }
namespace ZalneRio.BootStrap { }
namespace ZalneRio.Common { }
namespace ZalneRio.FwIntegration { }
namespace ZalneRio.Temp { }
