/* Stand-in for the game maker's Android native bridge "javabridge": the maker's apps on this device and the user's locale/time zone, as query text. */
#include <stdio.h>
#include <stdlib.h>
#include <time.h>

static char ownApps[1024];
static char userParams[256];

/* The maker's apps installed here: the comma list in JAVABRIDGE_OWN_APPS (none when unset). */
const char *getOwnApps(void)
{
	const char *apps = getenv("JAVABRIDGE_OWN_APPS");
	snprintf(ownApps, sizeof ownApps, "%s", apps ? apps : "");
	return ownApps;
}

/* "lang=xx&country=YY&tz=ZONE&tz_offset=MINUTES" from the locale settings (LC_ALL, LC_MESSAGES, LANG) and the time zone. */
const char *getUserParams(void)
{
	char lang[32] = "", country[32] = "";
	const char *name = getenv("LC_ALL");
	time_t now = time(NULL);
	struct tm local;

	if (name == NULL || *name == 0)
		name = getenv("LC_MESSAGES");
	if (name == NULL || *name == 0)
		name = getenv("LANG");
	if (name == NULL || *name == 0)
		name = "C";
	sscanf(name, "%31[^_.@]_%31[^.@]", lang, country);
	tzset();
	localtime_r(&now, &local);
	snprintf(userParams, sizeof userParams, "lang=%s&country=%s&tz=%s&tz_offset=%ld",
		lang, country, local.tm_zone, local.tm_gmtoff / 60);
	return userParams;
}
