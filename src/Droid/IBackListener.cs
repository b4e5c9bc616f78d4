/*
 * Contract with a single method for reacting to a back press, returning a bool to its caller.
 */
namespace norsaFen.Droid {
    public interface IBackListener {

        bool OnBackPressed();
    }
}
