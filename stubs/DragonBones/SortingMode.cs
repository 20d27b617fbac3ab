// Stand-in for the DragonBones runtime: how an armature's slots are sorted when drawn.
namespace DragonBones {
    public enum SortingMode {
        SortByZ = 0
    }
}
