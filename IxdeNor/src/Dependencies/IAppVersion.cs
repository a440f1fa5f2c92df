/*
 * Abstract description of the app build: version, name, revision and a stage string. The known
 * stage values are collected in Stages.
 */
namespace IxdeNor.Dependencies {
    public abstract class IAppVersion {
        public static class Stages {
            public const string DEBUG = "DEBUG";
            public const string DEV = "DEV";
            public const string ALPHA = "ALPHA";
            public const string BETA = "BETA";
            public const string PROD = "PROD";
        }

        public abstract string Version { get; }
        public abstract string Name { get; }
        public abstract string Stage { get; }
        public abstract string Revision { get; }
    }
}
