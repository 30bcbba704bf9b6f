/*
 * A typed GenericModelEntityList of FileResource with no further members.
 */
namespace VelteLix {
	public interface FileResourceList : GenericModelEntityList<FileResource> {
	}
}
