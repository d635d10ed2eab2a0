// Stand-in for DOTween (DG.Tweening): the project imports the namespace and uses none of its members.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
