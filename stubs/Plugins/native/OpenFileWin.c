/* Stand-in for the native file picker (an operating system dialog). The user's choice is the file named by
 * the setting FILE_PICKER_SELECTION; with none set the dialog is cancelled and the answer is null. */
#include <stdlib.h>

static const char *Pick(void)
{
	const char *choice = getenv("FILE_PICKER_SELECTION");
	return choice && *choice ? choice : NULL;
}

const char *GetImageURL(const char *projectDirectory) { (void)projectDirectory; return Pick(); }

const char *GetVideoURL(const char *projectDirectory) { (void)projectDirectory; return Pick(); }
