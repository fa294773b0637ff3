/*
 * Stand-in for a frame grabber's Camera Link serial library (clallserial.dll) and the cameras
 * behind its ports, for running the programs without the hardware. Shared declarations of the
 * port table (clallserial.c) and the two camera stand-ins (swir.c, cnv.c).
 */
#ifndef CAMERA_H
#define CAMERA_H

#include <stddef.h>
#include <stdint.h>

#define FRAME_BYTES 655360
#define CONFIG_BYTES 256

enum kind { KIND_NONE, KIND_SWIR, KIND_CNV };

/* What the SWIR camera keeps: EPROM, registers 0x4n/0x8n, gain, eight frames and eight
 * configuration blocks. */
struct swir_memory {
    uint8_t eprom[16];
    uint8_t reg[16];
    uint8_t bank[16];
    uint8_t gain;
    uint8_t config[8][CONFIG_BYTES];
    uint8_t frame[8][FRAME_BYTES];
};

/* What the CNV camera keeps: its 32-bit registers. */
struct cnv_memory {
    uint32_t reg[128];
};

struct port {
    int open;
    int kind;
    int variant;              /* SWIR: 15 MHz board; CNV: colour camera */
    char path[4096];          /* memory file */
    char unplugged[4096];     /* while this file exists the camera answers nothing */
    uint8_t *queue;           /* reply bytes not yet read */
    size_t queued;
    size_t queue_start;
    uint8_t command[8];       /* the command bytes received so far */
    int received;
    int pin_step;             /* SWIR: step of an EPROM transaction, 0 when none */
    int pin_write;
    uint8_t pin_select;
    double last_byte;
    uint8_t *block;           /* SWIR: where a block write goes */
    size_t block_left;        /* its data bytes still to come, plus the closing byte */
    void *memory;
    size_t memory_size;
};

void port_reply(struct port *p, const uint8_t *bytes, size_t count);
void port_save(struct port *p);
void swir_byte(struct port *p, uint8_t b);
void cnv_reset(struct port *p);
void cnv_byte(struct port *p, uint8_t b);

#endif
