/// Called by AudioManager when a sound has finished playing.
public delegate void OnDonePlaying();
