// The head's own helpers' namespace, imported by MainActivity; it holds no type at present.
namespace CareWorker.Droid.Utils
{
}
