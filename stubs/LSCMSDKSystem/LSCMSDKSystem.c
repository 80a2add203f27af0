/* Stands in for LSCMSDKSystem.dll, the controller system's native library that the "LSCM SDK System"
   service (WeldaRel) hosts. Only the two calls the service makes: EvvazoStartSystem hands out a new
   system context, EvvazoStopSystem takes it back. Built as libLSCMSDKSystem.so beside WeldaRel.exe. */
#include <stdlib.h>

typedef struct {
    int running;
} EvvazoSystem;

void *EvvazoStartSystem(void)
{
    EvvazoSystem *system = calloc(1, sizeof *system);
    if (system) {
        system->running = 1;
    }
    return system;
}

void EvvazoStopSystem(void *context)
{
    EvvazoSystem *system = context;
    if (system) {
        system->running = 0;
        free(system);
    }
}
