// The shell's core namespace, which the special-effect panels import; they use no member of it.
namespace PAShell.Core
{
}
