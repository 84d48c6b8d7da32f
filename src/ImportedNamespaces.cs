namespace Stores.DataManagers { }
namespace VoxelCarNitroRacing3D { }
namespace TPC_SHOWROOM { }
namespace App.Messages { }
namespace MyClassLib.Analytics { }
