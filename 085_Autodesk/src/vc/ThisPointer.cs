/*
 * An empty internal class with only a parameterless constructor.
 */
namespace vc
{
  namespace cppcli
  {
    namespace modopts
    {
      internal class ThisPointer
      {
        public ThisPointer()
        {}
      }
    }
  }
}
