# Stand-in of the host's scriptcontext module: the document scripts work on (set by the
# Python plug-in before a script runs) and the sticky dictionary kept between runs.
doc = None
sticky = {}
