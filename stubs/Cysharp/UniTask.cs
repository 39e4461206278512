// Stand-in for Cysharp's UniTask: FileManager only imports its namespace, which a bare UniTask type keeps in being.
namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask
    {
    }
}
