/* Synthetic exposure shared by the sensor stand-ins in stubs/ (see exposure.h). */
#include "exposure.h"

#define TEETH 3

void synthetic_exposure(uint16_t *image, int width, int height, double level)
{
    uint32_t seed = 12345;
    /* Each tooth is a rounded column: a half-ellipse crown on a straight root. */
    double toothWidth = width / (TEETH * 1.6);
    double crownHeight = height * 0.35;

    for (int y = 0; y < height; y++) {
        for (int x = 0; x < width; x++) {
            double value = 40000.0;
            for (int t = 0; t < TEETH; t++) {
                double cx = width * (t + 0.5) / TEETH;
                double dx = (x - cx) / (toothWidth / 2);
                double top = height * 0.15;
                double dy = (y - (top + crownHeight)) / crownHeight;
                if (dx * dx < 1.0 && (y >= top + crownHeight || dx * dx + dy * dy < 1.0))
                    value = (y < top + crownHeight) ? 9000.0 : 16000.0;
            }
            seed = seed * 1103515245u + 12345u;
            value = (value + (double)((seed >> 16) % 2001) - 1000.0) * level;
            image[(long)y * width + x] = (uint16_t)(value < 0 ? 0 : value > 65535 ? 65535 : value);
        }
    }
}
