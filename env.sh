# The environment of every run (tests, README commands); source it: . ./env.sh
export MONO_IOMAP=all
# Mono's thread pool starts with one running worker per core and grows slowly while busy; its
# net.tcp transport keeps workers blocked and its HttpWebRequest needs two at once, so downloads
# could hang beside the update service's WCF host.
export MONO_THREADS_PER_CPU=16
export RUN_SCRATCH="${RUN_SCRATCH:-$(pwd)/.scratch}"
mkdir -p "$RUN_SCRATCH/registry" "$RUN_SCRATCH/eventlog"
export MONO_REGISTRY_PATH="$RUN_SCRATCH/registry"
export MONO_EVENTLOG_TYPE="local:$RUN_SCRATCH/eventlog"
# the native render-kit stand-in (stubs/rdk, built by build.sh)
export LD_LIBRARY_PATH="$(pwd)/stubs/rdk${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
# stand-ins of outside programs the code starts (stubs/tools): on the PATH, their requests logged
export PATH="$(pwd)/stubs/tools:$PATH"
export STUB_TOOLS_LOG="$RUN_SCRATCH/stub-tools.log"
# per-user settings (the Python editor's recent files) kept in the scratch folder
export XDG_CONFIG_HOME="$RUN_SCRATCH/config"
