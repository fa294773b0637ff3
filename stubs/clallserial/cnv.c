/*
 * Stand-in for the CNV camera behind a port of the clallserial stand-in: 8-byte write frames and
 * 4-byte read requests on a store of 32-bit registers, each answered with 8 bytes.
 */
#include "camera.h"

#define STATUS_BAD_CHECKSUM 0x02
#define STATUS_UNDEFINED_REGISTER 0x10

void cnv_reset(struct port *p)
{
    uint32_t *reg = ((struct cnv_memory *)p->memory)->reg;

    reg[0x06] = 61;
    reg[0x07] = 1020;
    reg[0x60] = 0x00010000;
    reg[0x6D] = 500;
    reg[0x70] = 0x0040010D;
    reg[0x71] = 0x00000002;
    reg[0x75] = 0x00000100;
    reg[0x76] = 0x04000000;
    reg[0x7A] = 0x01020304;
    reg[0x7B] = 0x04D2162E;
    reg[0x7D] = 0x12340056;
}

static uint32_t read_register(struct port *p, uint8_t r)
{
    uint32_t value = ((struct cnv_memory *)p->memory)->reg[r];

    if (r == 0x60)
        value &= ~0xFFu;                /* the status copy: no error, not busy */
    else if (r == 0x61)
        value |= 0xC0000000u;           /* reprogram block committed and stored */
    else if (r == 0x70)
        value |= 0x05;                  /* capture and store done */
    else if (r == 0x74)
        value = p->variant ? value | 1 : value & ~1u;   /* colour camera */
    return value;
}

void cnv_byte(struct port *p, uint8_t b)
{
    uint8_t *c = p->command, out[8];
    int length;
    uint8_t r;
    uint32_t sum = 0, data = 0;

    c[p->received++] = b;
    length = c[0] & 0x80 ? 4 : 8;
    if (p->received < length)
        return;
    p->received = 0;
    r = c[0] & 0x7F;
    for (int i = 0; i < length - 2; i++)
        sum += c[i];
    out[1] = 0;
    if (c[1] != (uint8_t)~c[0] || sum != (uint32_t)(c[length - 2] << 8 | c[length - 1]))
        out[1] = STATUS_BAD_CHECKSUM;
    else if (r > 0x7E)
        out[1] = STATUS_UNDEFINED_REGISTER;
    else if (length == 4)
        data = read_register(p, r);
    else {
        data = (uint32_t)c[2] << 24 | c[3] << 16 | c[4] << 8 | c[5];
        if (r != 0x7D)
            ((struct cnv_memory *)p->memory)->reg[r] = data;
    }
    out[0] = c[0];
    out[2] = data >> 24;
    out[3] = data >> 16;
    out[4] = data >> 8;
    out[5] = data;
    sum = 0;
    for (int i = 0; i < 6; i++)
        sum += out[i];
    out[6] = sum >> 8;
    out[7] = sum;
    port_reply(p, out, 8);
}
