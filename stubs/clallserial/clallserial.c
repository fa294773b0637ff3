/*
 * Stand-in for a frame grabber's Camera Link serial library (clallserial.dll), with the
 * functions the two programs call. Each port has a camera stand-in behind it that answers at once.
 *
 * Settings (environment):
 *   CLALLSERIAL_PORTS  the camera behind each port, comma separated: swir, swir15 (15 MHz board),
 *                      cnv, cnvcolor or none. Default "swir,cnv".
 *   CLALLSERIAL_DIR    the folder of the cameras' memory files (portNN-swir.mem, portNN-cnv.mem),
 *                      read when a port opens and written when it closes. Default: current folder.
 *   A file portNN.unplugged in that folder unplugs the camera on port NN: it stops answering.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#include "camera.h"

#define CL_ERR_NO_ERR 0
#define CL_ERR_TIMEOUT -10004
#define CL_ERR_INVALID_INDEX -10005
#define CL_ERR_INVALID_REFERENCE -10006
#define CL_ERR_BAUD_RATE_NOT_SUPPORTED -10008

#define MAX_PORTS 8
#define QUEUE_BYTES (FRAME_BYTES + 16)

static struct port ports[MAX_PORTS];

static const char *kind_names[] = { "none", "swir", "cnv" };

/* Reads the port list into kinds and variants; returns the number of ports. */
static uint32_t port_list(int *kinds, int *variants)
{
    const char *setting = getenv("CLALLSERIAL_PORTS");
    char list[256];
    uint32_t count = 0;

    snprintf(list, sizeof list, "%s", setting ? setting : "swir,cnv");
    for (char *name = strtok(list, ","); name && count < MAX_PORTS; name = strtok(NULL, ","), count++) {
        kinds[count] = strncmp(name, "swir", 4) == 0 ? KIND_SWIR : strncmp(name, "cnv", 3) == 0 ? KIND_CNV : KIND_NONE;
        variants[count] = strcmp(name, "swir15") == 0 || strcmp(name, "cnvcolor") == 0;
    }
    return count;
}

static struct port *port_of(uint32_t serialRef)
{
    if (serialRef < 1 || serialRef > MAX_PORTS || !ports[serialRef - 1].open)
        return NULL;
    return &ports[serialRef - 1];
}

void port_reply(struct port *p, const uint8_t *bytes, size_t count)
{
    if (p->queue_start + p->queued + count > QUEUE_BYTES) {
        memmove(p->queue, p->queue + p->queue_start, p->queued);
        p->queue_start = 0;
    }
    memcpy(p->queue + p->queue_start + p->queued, bytes, count);
    p->queued += count;
}

void port_save(struct port *p)
{
    FILE *file = fopen(p->path, "wb");

    if (file) {
        fwrite(p->memory, 1, p->memory_size, file);
        fclose(file);
    }
}

int clGetNumPorts(uint32_t *numPorts)
{
    int kinds[MAX_PORTS], variants[MAX_PORTS];

    *numPorts = port_list(kinds, variants);
    return CL_ERR_NO_ERR;
}

int clGetPortInfo(uint32_t serialIndex, char *manName, uint32_t *nameBytes, char *portID, uint32_t *idBytes, uint32_t *version)
{
    int kinds[MAX_PORTS], variants[MAX_PORTS];
    char name[64], id[16];

    if (serialIndex >= port_list(kinds, variants))
        return CL_ERR_INVALID_INDEX;
    snprintf(name, sizeof name, "%s camera stand-in", kinds[serialIndex] == KIND_SWIR ? "SWIR" : kinds[serialIndex] == KIND_CNV ? "CNV" : "No");
    snprintf(id, sizeof id, "port%02u", serialIndex);
    *nameBytes = snprintf(manName, *nameBytes, "%s", name) + 1;
    *idBytes = snprintf(portID, *idBytes, "%s", id) + 1;
    *version = 1;
    return CL_ERR_NO_ERR;
}

int clSerialInit(uint32_t serialIndex, uint32_t *serialRefPtr)
{
    int kinds[MAX_PORTS], variants[MAX_PORTS];
    const char *dir = getenv("CLALLSERIAL_DIR");
    struct port *p;
    FILE *file;

    if (serialIndex >= port_list(kinds, variants))
        return CL_ERR_INVALID_INDEX;
    p = &ports[serialIndex];
    if (!p->open) {
        memset(p, 0, sizeof *p);
        p->kind = kinds[serialIndex];
        p->variant = variants[serialIndex];
        p->queue = malloc(QUEUE_BYTES);
        dir = dir ? dir : ".";
        snprintf(p->path, sizeof p->path, "%s/port%02u-%s.mem", dir, serialIndex, kind_names[p->kind]);
        snprintf(p->unplugged, sizeof p->unplugged, "%s/port%02u.unplugged", dir, serialIndex);
        p->memory_size = p->kind == KIND_SWIR ? sizeof(struct swir_memory) : sizeof(struct cnv_memory);
        p->memory = calloc(1, p->memory_size);
        file = fopen(p->path, "rb");
        if (!(file && fread(p->memory, 1, p->memory_size, file) == p->memory_size) && p->kind == KIND_CNV)
            cnv_reset(p);
        if (file)
            fclose(file);
        p->open = 1;
    }
    *serialRefPtr = serialIndex + 1;
    return CL_ERR_NO_ERR;
}

int clSetBaudRate(uint32_t serialRef, uint32_t baudRate)
{
    if (!port_of(serialRef))
        return CL_ERR_INVALID_REFERENCE;
    return baudRate == 2 || baudRate == 16 ? CL_ERR_NO_ERR : CL_ERR_BAUD_RATE_NOT_SUPPORTED;
}

int clFlushPort(uint32_t serialRef)
{
    struct port *p = port_of(serialRef);

    if (!p)
        return CL_ERR_INVALID_REFERENCE;
    p->queued = 0;
    p->queue_start = 0;
    p->received = 0;
    return CL_ERR_NO_ERR;
}

int clSerialClose(uint32_t serialRef)
{
    struct port *p = port_of(serialRef);

    if (!p)
        return CL_ERR_INVALID_REFERENCE;
    if (p->kind != KIND_NONE)
        port_save(p);
    free(p->memory);
    free(p->queue);
    p->open = 0;
    return CL_ERR_NO_ERR;
}

int clSerialWrite(uint32_t serialRef, uint8_t *buffer, uint32_t *bufferSize, uint32_t serialTimeout)
{
    struct port *p = port_of(serialRef);

    if (!p)
        return CL_ERR_INVALID_REFERENCE;
    if (access(p->unplugged, F_OK) == 0)
        return CL_ERR_NO_ERR;
    for (uint32_t i = 0; i < *bufferSize; i++) {
        if (p->kind == KIND_SWIR)
            swir_byte(p, buffer[i]);
        else if (p->kind == KIND_CNV)
            cnv_byte(p, buffer[i]);
    }
    return CL_ERR_NO_ERR;
}

int clSerialRead(uint32_t serialRef, uint8_t *buffer, uint32_t *numBytes, uint32_t serialTimeout)
{
    struct port *p = port_of(serialRef);

    if (!p)
        return CL_ERR_INVALID_REFERENCE;
    if (p->queued < *numBytes) {
        *numBytes = 0;
        return CL_ERR_TIMEOUT;
    }
    memcpy(buffer, p->queue + p->queue_start, *numBytes);
    p->queue_start += *numBytes;
    p->queued -= *numBytes;
    return CL_ERR_NO_ERR;
}
