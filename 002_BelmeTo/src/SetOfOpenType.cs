/*
 * An unbounded set of open-type values, each kept as raw bytes.
 */
namespace BelmeTo 
{
  public class SetOfOpenType : AsnSetOf<AsnOpenType>
  {
    public SetOfOpenType ()
      : base()
    {
    }
  }
}
