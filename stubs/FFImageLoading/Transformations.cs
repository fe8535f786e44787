// Stand-in for FFImageLoading.Transformations: the circle crop a load can ask for.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";
    }
}
