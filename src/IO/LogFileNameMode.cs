using LORDELIX.Reflection;

namespace LORDELIX.IO
{
}
