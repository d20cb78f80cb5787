/*
 * Stand-in for Windows' odbc32.dll with its "SQL Server" driver, which only Windows has. Built off
 * Windows as libodbc.so.2 (Mono's name for odbc32.dll) beside SQLPackage.exe, where Mono finds it
 * before the system's. Only the six functions the form imports, with the form's signatures:
 * handles are 32-bit ints, lengths shorts, strings 8-bit.
 * SQLBrowseConnect with DRIVER=SQL Server asks the SQL Server Browser service of this machine, as
 * the real driver asks the network: SSRP's CLNT_BCAST_EX (MS-SQLR) sent to UDP port 1434 on
 * 127.0.0.1 only, and the instances that answer within about a second are listed.
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

#define SQL_SUCCESS 0
#define SQL_NEED_DATA 99
#define SQL_ERROR (-1)
#define SQL_NTS (-3)

static int s_LastHandle = 0;

short SQLAllocEnv(int *phenv)
{
	*phenv = ++s_LastHandle;
	return SQL_SUCCESS;
}

short SQLAllocConnect(int henv, int *phdbc)
{
	*phdbc = ++s_LastHandle;
	return SQL_SUCCESS;
}

short SQLDisconnect(int hdbc)
{
	return SQL_SUCCESS;
}

short SQLFreeConnect(int hdbc)
{
	return SQL_SUCCESS;
}

short SQLFreeEnv(int henv)
{
	return SQL_SUCCESS;
}

/* Adds the records of one SVR_RESP ("ServerName;H;InstanceName;I;...;;" each) to servers as
   H\I, or H alone for the default instance MSSQLSERVER. */
static void AddServers(const char *records, char *servers, size_t size)
{
	char host[256], instance[256];
	const char *record = records;
	while((record = strstr(record, "ServerName;")) != NULL)
	{
		if(sscanf(record, "ServerName;%255[^;];InstanceName;%255[^;];", host, instance) == 2)
		{
			size_t used = strlen(servers);
			snprintf(servers + used, size - used, strcasecmp(instance, "MSSQLSERVER") == 0 ? "%s%s" : "%s%s\\%s",
				used > 0 ? "," : "", host, instance);
		}
		record += strlen("ServerName;");
	}
}

/* Lists the servers of this machine that answer SSRP within about a second. */
static void BrowseServers(char *servers, size_t size)
{
	unsigned char request = 0x02, reply[65536];
	struct sockaddr_in browser;
	struct timespec start, now;
	int socketHandle = socket(AF_INET, SOCK_DGRAM, 0);
	servers[0] = '\0';
	if(socketHandle < 0)
		return;
	memset(&browser, 0, sizeof(browser));
	browser.sin_family = AF_INET;
	browser.sin_port = htons(1434);
	browser.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
	clock_gettime(CLOCK_MONOTONIC, &start);
	if(sendto(socketHandle, &request, 1, 0, (struct sockaddr *)&browser, sizeof(browser)) == 1)
	{
		while(1)
		{
			struct pollfd wait = { socketHandle, POLLIN, 0 };
			long elapsed;
			ssize_t length;
			clock_gettime(CLOCK_MONOTONIC, &now);
			elapsed = (now.tv_sec - start.tv_sec) * 1000 + (now.tv_nsec - start.tv_nsec) / 1000000;
			if(elapsed >= 1000 || poll(&wait, 1, (int)(1000 - elapsed)) <= 0)
				break;
			length = recv(socketHandle, reply, sizeof(reply) - 1, 0);
			/* SVR_RESP: 0x05, a little-endian length, then the records. */
			if(length > 3 && reply[0] == 0x05)
			{
				reply[length] = '\0';
				AddServers((const char *)reply + 3, servers, size);
			}
		}
	}
	close(socketHandle);
}

short SQLBrowseConnect(int hdbc, const char *inConnectionString, short stringLength1,
	char *outConnectionString, short stringLength2, short *stringLength2Ptr)
{
	char request[256], servers[8192], reply[8300];
	size_t length = stringLength1 == SQL_NTS ? strlen(inConnectionString) : (size_t)stringLength1;
	if(length >= sizeof(request))
		return SQL_ERROR;
	memcpy(request, inConnectionString, length);
	request[length] = '\0';
	if(length > 0 && request[length - 1] == ';')
		request[length - 1] = '\0';
	if(strcasecmp(request, "DRIVER=SQL Server") != 0 && strcasecmp(request, "DRIVER={SQL Server}") != 0)
		return SQL_ERROR;

	BrowseServers(servers, sizeof(servers));
	if(servers[0] == '\0')
		return SQL_ERROR;
	*stringLength2Ptr = (short)snprintf(reply, sizeof(reply), "SERVER:Server={%s};UID:Login ID=?;PWD:Password=?", servers);
	if(stringLength2 > 0)
		snprintf(outConnectionString, (size_t)stringLength2, "%s", reply);
	return SQL_NEED_DATA;
}
