/* Stand-in for the native library that finds the serial port of the hub's radio dongle. This machine has
 * no dongle: it answers the port named by the setting DONGLE_PORT, or an empty name. The caller frees it. */
#include <stdlib.h>
#include <string.h>

char *DetectDonglePort(void)
{
	const char *port = getenv("DONGLE_PORT");
	return strdup(port ? port : "");
}
