/*
 * Stand-in for the SWIR camera behind a port of the clallserial stand-in: its register commands,
 * actions, EPROM ("pin") transactions, frame and configuration blocks, as the programs send them.
 */
#include <time.h>

#include "camera.h"

static double now(void)
{
    struct timespec t;

    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

/* One step of an EPROM transaction: 3A C5, 58, 90, selector, then the rest of a read (ending on
 * B1, which answers the byte) or of a write (the data byte, then 91). Steps alternate one and two
 * reply bytes. */
static void pin_byte(struct port *p, uint8_t b)
{
    struct swir_memory *m = p->memory;
    uint8_t out[2] = { b, b };
    int step = p->pin_step;

    if (step == 3) {
        p->pin_select = b;
        p->pin_write = (b & 0x0F) == 0;
    }
    if (p->pin_write && step == 5)
        m->eprom[p->pin_select >> 4] = b;
    if (!p->pin_write && step == 10)
        out[1] = m->eprom[p->pin_select >> 4];
    port_reply(p, out, step % 2 ? 1 : 2);
    p->pin_step = step == (p->pin_write ? 6 : 10) ? 0 : step + 1;
}

/* A block command: C0+n / D0+n read configuration / frame n, C8+n / D8+n write it. One
 * acknowledging byte, then the block for a read. */
static void block_command(struct port *p, uint8_t op)
{
    struct swir_memory *m = p->memory;
    uint8_t *block = op >= 0xD0 ? m->frame[op & 7] : m->config[op & 7];
    size_t size = op >= 0xD0 ? FRAME_BYTES : CONFIG_BYTES;

    port_reply(p, &op, 1);
    if (op & 8) {
        p->block = block;
        p->block_left = size + 1;
    } else {
        port_reply(p, block, size);
    }
}

void swir_byte(struct port *p, uint8_t b)
{
    struct swir_memory *m = p->memory;
    uint8_t op, low, value, out[2];
    double time = now();

    if (p->pin_step && time - p->last_byte > 1.0)
        p->pin_step = 0;    /* a transaction left half done */
    p->last_byte = time;
    if (p->block_left) {
        if (--p->block_left)
            *p->block++ = b;
        return;
    }
    if (p->pin_step) {
        pin_byte(p, b);
        return;
    }
    p->command[p->received++] = b;
    op = p->command[0];
    low = op & 0x0F;
    if (p->received < 2)
        return;
    if (op == 0x5A && p->command[1] == 0x5A) {
        p->received = 0;    /* "ZZ" lead-in: no answer */
        return;
    }
    if ((op >> 4 == 5 || op >> 4 == 6 || op >> 4 == 7 || op >> 4 == 9) && p->received < 3)
        return;
    p->received = 0;
    value = p->command[2];
    out[0] = op;
    out[1] = p->command[1];
    switch (op >> 4) {
    case 0x0:
        out[1] = low == 0x0 ? 'S' : low == 0x4 ? (p->variant ? 0x32 : 0x27) : low == 0xA ? m->reg[4]
               : low == 0xC ? m->gain : low == 0xE ? m->reg[6] : low == 0xF ? m->reg[7] : 0;
        break;
    case 0x4: out[1] = m->reg[low]; break;
    case 0x5: m->reg[low] = out[1] = value; break;
    case 0x6: m->reg[low] &= value; break;
    case 0x7: m->reg[low] |= value; break;
    case 0x8: out[1] = m->bank[low]; break;
    case 0x9: m->bank[low] = out[1] = value; break;
    case 0xC:
    case 0xD:
        block_command(p, op);
        return;
    default:
        if (op == 0x10)
            m->reg[0] |= 0x02;      /* NTSC output */
        else if (op == 0x1F)
            m->gain |= 0x20;        /* low gain */
        else if (op == 0x1E)
            m->gain &= ~0x20;       /* high gain */
        else if (op == 0x28)
            port_save(p);           /* save to non-volatile memory */
        else if (op == 0x3A)
            p->pin_step = 1;
        break;
    }
    port_reply(p, out, 2);
}
