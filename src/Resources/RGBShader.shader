// Placeholder for RGBShader, the shader that draws the camera video background (nothing is rendered here).
