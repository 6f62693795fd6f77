namespace Quantum.Retimed.Policy { }
namespace Quantum.Retimed.JSON { }
namespace Quantum.Retimed.Components { }
namespace Quantum.Retimed.Prototypes { }
