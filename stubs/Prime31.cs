// Prime31, a plugin maker whose namespace StoreScene imports and whose types it does not use: the
// namespace only, held by one empty type so that the "using" compiles.
namespace Prime31 {
	internal static class Prime31Namespace {
	}
}
