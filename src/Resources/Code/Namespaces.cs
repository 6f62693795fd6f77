namespace MS.Extensions { }
namespace PC.UI { }
namespace PC.Helpers { }
namespace Utils { }
namespace DefaultNamespace { }
namespace PlayerHandling { }
namespace TalraDor.Localization { }
