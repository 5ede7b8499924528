// The forms share one display and the program's settings file, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
