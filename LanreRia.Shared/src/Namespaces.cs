/*
 * Namespaces that LoginPage and MasterPage import and that hold nothing of their own.
 */
namespace LanreRia.Services.Interface { }
namespace LanreRia.Services.Base { }
namespace LanreRia.Shared.Caching { }
