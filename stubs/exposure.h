/* Shared by the sensor stand-ins in stubs/: fills a synthetic 16-bit X-ray exposure. */
#ifndef STUBS_EXPOSURE_H
#define STUBS_EXPOSURE_H

#include <stdint.h>

/*
 * Fills width x height samples in packed rows: a bright background where the rays reach the
 * sensor directly, darker rounded shapes where teeth absorb them, and noise from a fixed seed.
 * The brightness scales with level (1.0 for the default integration time of 700 ms).
 */
void synthetic_exposure(uint16_t *image, int width, int height, double level);

#endif
