// Stand-in for namespaces the game only imports and never uses: empty.
namespace EPOOutline { }
namespace Ookii.Dialogs { }
namespace PDollarGestureRecognizer { }
namespace SimpleJSON { }
namespace Controlador { }
namespace UnityEngine.Networking { }
namespace UnityEngine.Assertions { }
namespace UnityEngine.Rendering { }
