/* Stand-in for the Etech antenna library Prc1070_Dll (009's EtechUtil DllImports). It talks to the antenna server
   (the `etech` device stand-in) at PRC1070_SERVIDOR (host:port, default 127.0.0.1:1070) with one line per call:
   STATUS, LER, GRAVAR <processo> <placa>, FINALIZAR <processo>; the server answers one line. When nothing answers,
   every call fails (false, or an empty plate). */
#include <arpa/inet.h>
#include <errno.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

/* Mono's signals interrupt blocking calls (EINTR): they are resumed. */
static int connected(int fd, struct sockaddr_in *addr)
{
    struct pollfd p = { fd, POLLOUT, 0 };
    int error = 0;
    socklen_t length = sizeof error;
    if (connect(fd, (struct sockaddr *)addr, sizeof *addr) == 0) return 1;
    if (errno != EINTR && errno != EINPROGRESS) return 0;
    while (poll(&p, 1, 3000) < 0 && errno == EINTR);
    return getsockopt(fd, SOL_SOCKET, SO_ERROR, &error, &length) == 0 && error == 0 && (p.revents & POLLOUT);
}

static int call(const char *command, char *reply, size_t size)
{
    const char *server = getenv("PRC1070_SERVIDOR");
    char host[64] = "127.0.0.1";
    int port = 1070, fd, ok = 0;
    size_t n = 0, sent = 0, length = strlen(command);
    ssize_t r;
    struct sockaddr_in addr = { 0 };
    struct timeval timeout = { 3, 0 };
    if (server && sscanf(server, "%63[^:]:%d", host, &port) < 1) return 0;
    addr.sin_family = AF_INET;
    addr.sin_port = htons(port);
    if (inet_pton(AF_INET, host, &addr.sin_addr) != 1 || (fd = socket(AF_INET, SOCK_STREAM, 0)) < 0) return 0;
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof timeout);
    if (connected(fd, &addr))
    {
        while (sent < length && ((r = send(fd, command + sent, length - sent, MSG_NOSIGNAL)) > 0 || (r < 0 && errno == EINTR)))
            if (r > 0) sent += r;
        while (sent == length && n < size - 1 && ((r = read(fd, reply + n, 1)) == 1 || (r < 0 && errno == EINTR)))
            if (r == 1 && reply[n] == '\n') { ok = 1; break; } else if (r == 1) n++;
    }
    reply[n] = 0;
    close(fd);
    return ok;
}

static int answer_ok(const char *command)
{
    char reply[64];
    return call(command, reply, sizeof reply) && strcmp(reply, "OK") == 0;
}

int fVerificaStatusServidor(void) { return answer_ok("STATUS\n"); }

/* The marshaller frees the returned string, so it is allocated here. */
char *fLerTag(void)
{
    char reply[256];
    if (!call("LER\n", reply, sizeof reply)) reply[0] = 0;
    return strdup(reply);
}

int fGravarTag(int processo, const char *placa)
{
    char command[300];
    snprintf(command, sizeof command, "GRAVAR %d %s\n", processo, placa ? placa : "");
    return answer_ok(command);
}

int fFinalizaProcesso(int processo)
{
    char command[64];
    snprintf(command, sizeof command, "FINALIZAR %d\n", processo);
    return answer_ok(command);
}
